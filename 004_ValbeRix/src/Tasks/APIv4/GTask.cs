/*
 * Represents one task in a list and writes changes to Google Tasks by posting a URL-encoded JSON
 * action list through GoogleTasksApi.GetTasksByJson. Insert, Update and Remove all go through
 * Change. Change builds either a create/update action carrying the task's fields, or, for remove,
 * an update that sets deleted to true. After each call, Modified is set to an estimate of server
 * time. On create, the server's new id replaces Id, which a later Update or Remove needs.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using log4net;

namespace ValbeRix.Tasks.APIv4 {
	internal class GTask {
		public readonly GoogleTasksApi _tasksApi;
		private Settings _settings;

		private readonly string _groupId;
		private readonly string _debugInfo;

		public string GroupId {
			get { return _groupId; }
		}

		public string Id;
		public string Name;
		public string Comments;
		public DateTime DueDate;
		public DateTime Modified;
		public bool Completed;
		public DateTime CompletedDate;
		public List<string> Childs;

		private static readonly ILog _log = LogManager.GetLogger(typeof(GTask));

		public GTask(GoogleTasksApi tasksApi, Settings settings, string groupId, string debugInfo) {
			_tasksApi = tasksApi;
			_settings = settings;
			_groupId = groupId;
			_debugInfo = debugInfo;
		}

		public GTask(GoogleTasksApi tasksApi, Settings settings, string groupId, string id, string name, string comments, DateTime dueDate,
		             DateTime modified, bool completed,
		             DateTime completedDate, List<string> childs) : this(tasksApi, settings, groupId, "") {
			Id = id;
			Name = name;
			Comments = comments;
			DueDate = dueDate;
			Modified = modified;
			Completed = completed;
			CompletedDate = completedDate;
			Childs = childs;
		}

		public void Insert() {
			Change("create");
		}

		public void Update() {
			Change("update");
		}

		/// <summary>
		/// Errors are logged and passed on to the caller, so a failed change is not taken as done.
		/// </summary>
		private void Change(string changeAction) {
			// For create no id is sent, and the server assigns one. Name and notes have
			// backslashes doubled and are Base64-encoded through Converter, and notes have their
			// line endings turned into \n first. completed_date is added only for a completed task
			// with a set date. A MinValue due date sends an empty task_date; any other date is
			// sent as yyyyMMdd.
			try {
				string urlBody;
				// Remove sends only the task id and the group id; the name, notes and dates play
				// no part.
				if (changeAction == "remove")
					urlBody = String.Format("r={0}",
					                        System.Web.HttpUtility.UrlEncode(
						                        // Set Delete = true
						                        String.Format(
						                                      "{{\"action_list\":[{{\"action_type\":\"update\",\"action_id\":\"1\",\"id\":\"" + Id + "\",\"entity_delta\":{{\"deleted\":true}}}}],\"current_list_id\":\"{0}\"}}",
						                                      _groupId)));
				else
					urlBody = String.Format("r={0}",
					                        System.Web.HttpUtility.UrlEncode(
						                        String.Format(
						                                      "{{\"action_list\":[{{\"action_type\":\"{0}\",\"action_id\":\"1\" {1},\"index\":0,\"entity_delta\":"
						                                      + "{{\"name\":\"{2}\", \"notes\": \"{3}\", \"completed\": \"{4}\" {5}, \"task_date\": \"{6}\", \"creator_id\":null,\"entity_type\":\"TASK\"}},"
						                                      + "\"parent_id\":\"{7}\",\"dest_parent_type\":\"GROUP\",\"list_id\":\"{7}\"}}],\"current_list_id\":\"{7}\"}}",
						                                      changeAction,
						                                      changeAction == "create" ? "" : ",\"id\":\"" + Id + "\"",
						                                      Converter.ConvertToBase64String((Name ?? string.Empty).Replace("\\", "\\\\")),
						                                      Converter.ConvertToBase64String(((Comments ?? string.Empty)
																	.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\\", "\\\\"))),
						                                      Completed,
						                                      Completed && CompletedDate != DateTime.MinValue
							                                      ? ", \"completed_date\": \"" + Converter.ToUnixDate(CompletedDate.ToUniversalTime()) + "\""
							                                      : "",
						                                      DueDate == DateTime.MinValue ? "" : DueDate.ToString("yyyyMMdd"),
						                                      _groupId)));

				DateTime tryStartedTime = DateTime.Now;
				var resp = _tasksApi.GetTasksByJson(urlBody);
				// Modified estimates server time. It is the server's start time, plus local time
				// elapsed from the API start to this request, plus the request's own duration. For
				// example, server start 10:00:00, local start 09:59:50, a request begun at
				// 10:05:00 and taking 2 s gives 10:05:12.
				Modified = _tasksApi.StartTimeGoogle + (tryStartedTime - _tasksApi.StartTime) + (DateTime.Now - tryStartedTime);
				// An empty response is logged together with the request body and then raised as an
				// exception.
				if (string.IsNullOrEmpty(resp)) {
					_log.DebugFormat(Lang.Log_GTasksInvalidReq, urlBody);
					throw new AldemexException(Lang.Log_GTasksCantReceiveValidResp, "http://www.aldemex.com/error/bad_json_req");
				}

				if (changeAction == "create") {
					JObject jsonNewId = JObject.Parse(resp);
					// The create reply's results[0].new_id becomes the task's Id; a reply without
					// that path makes this line throw.
					Id = jsonNewId["results"][0]["new_id"].Value<string>();
				}
			} catch (Exception ex) {
				// The debug text given at construction goes into the warning to identify which
				// task failed.
				_log.WarnFormat("Error in GTask.Change: {0}. Debug: {1}", ex.Message, _debugInfo);
				throw;
			}
		}

		public void Remove() {
			Change("remove");
		}
	}
}
