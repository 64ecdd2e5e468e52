/*
 * Wraps one Google Drive file as a notebook entry. The constructor copies the file's id, times,
 * title and folders, fetches its content when asked to, and looks up the local id and last sync
 * time in the notebook index. Update sends metadata to Drive, then changed content, then folder
 * membership. It then rebuilds the folder view from the file Drive returns and records the new
 * modified time as the sync time. Editability is worked out from the file's user permission the
 * first time it is read.
 */
using System;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using log4net;

namespace ValbeRix.Notebook {
	internal class GoogleNbEntry : BaseNbEntry {
		private File _googleDoc;
		private readonly NotebookIndex _index;
		private readonly Settings _settings;
		private readonly FoldersEngine _foldersEngine;
		private static readonly ILog _log = LogManager.GetLogger(typeof(GoogleNbEntry));

		private static long _updatedDocsCount = 0;
		private static long _updatedDocsLen = 0;

		internal File GoogleDoc {
			get { return _googleDoc; }
		}

		private readonly DriveService _driveService;

		public GoogleNbEntry(File googleDoc, NotebookIndex index, Settings settings, FoldersEngine foldersEngine, DriveService driveService, bool getContent) {
			_googleDoc = googleDoc;
			_index = index;
			_settings = settings;
			_foldersEngine = foldersEngine;
			_driveService = driveService;

			_docType = DocType.Google;
			_id = googleDoc.Id;
			if (_index.ContainsKey(_id)) _unid = _index[_id];
			// A missing created date falls back to DateTime.MinValue; building a new DateTime from
			// Ticks keeps the instant but resets Kind to Unspecified.
			_createdTime = new DateTime((googleDoc.CreatedDate.HasValue ? googleDoc.CreatedDate.Value : DateTime.MinValue).Ticks);
			_modifiedTime = googleDoc.ModifiedDate.HasValue ? googleDoc.ModifiedDate.Value : DateTime.MinValue;
			// The edited time is the last time the user viewed the file, or the modified time if
			// the file has never been viewed.
			_editedTime = new DateTime((googleDoc.LastViewedByMeDate.HasValue ? googleDoc.LastViewedByMeDate.Value : _modifiedTime).Ticks);
			if (_index != null && _index.GoogleSyncTimes.ContainsKey(_id))
				_lastSyncTime = _index.GoogleSyncTimes[_id];
			_title = new GoogleNbEntryTitle(_googleDoc, this);
			if (getContent) {
				_content = new GoogleNbEntryContent(this, _googleDoc, driveService, _index, this, settings);
				((GoogleNbEntryContent)_content).RetrieveGoogleContent();
			}
			_folders = new GoogleNbEntryFolders(_googleDoc, _foldersEngine, _index, this);
			// The modified time is set again after content and folders are built, so it ends up as
			// the file's value.
			_modifiedTime = googleDoc.ModifiedDate.HasValue ? googleDoc.ModifiedDate.Value : DateTime.MinValue;
		}

		public override void Remove() {
			// Wait blocks until Drive finishes the delete; a failure comes out of Wait wrapped in
			// an AggregateException.
			_driveService.Files.Delete(_googleDoc.Id).ExecuteAsync().Wait();
		}

		public override void Update() {
			// The visitor pass over this entry runs first, and the metadata update then sends
			// _googleDoc as it stands afterwards.
			Accept(new GoogleNotebookCreator(_googleDoc, _foldersEngine));
			_driveService.Files.Update(_googleDoc, _googleDoc.Id).ExecuteAsync().Wait();

			if (CanUpdateContent()) {
				// Content is sent only when the transformed current text differs from the
				// transformed previous text. The file returned by the upload replaces _googleDoc,
				// and content is then fetched fresh from it.
				if (string.Compare(StringUtils.TransString(_content.Content), StringUtils.TransString(_content.ContentPrev)) !=
				    0) {
					_updatedDocsLen += _content.Content.Length;
					_googleDoc = _foldersEngine.UpdateContent(_googleDoc, _content.ContentType, _content.Content);
					RetrieveGoogleContent(true);
				}
			}
			// Folders are updated after content because they use the file returned by the content
			// update; the folder view is then rebuilt from what UpdateFolders returns.
			_googleDoc = _foldersEngine.UpdateFolders(_googleDoc.Parents, _folders.Folders, _googleDoc);
			_folders = new GoogleNbEntryFolders(_googleDoc, _foldersEngine, _index, this);

			// Drive's new modified time is stored as this file's sync time, or MinValue if Drive
			// gives none.
			_index.ReplaceGoogleSyncTime(_googleDoc.Id, _googleDoc.ModifiedDate.HasValue ? _googleDoc.ModifiedDate.Value : DateTime.MinValue, true);
		}

		private bool CanUpdateContent() {
			return true;
		}

		private bool _isEditableSet = false;
		public override bool IsDocumentEditable {
			get {
				// The permission check runs only once; later reads return the cached flag.
				if (!_isEditableSet) {
					VerifyDocumentAcl();
					_isEditableSet = true;
				}
				return _isDocumentEditable;
			}
		}

		private void VerifyDocumentAcl() {
			bool isAllowed = false;
			if (_googleDoc.UserPermission != null) {
				// Editing counts as allowed only when the permission id is the literal "me" and
				// the role is owner or writer.
				if (!string.IsNullOrWhiteSpace(_googleDoc.UserPermission.Id) && _googleDoc.UserPermission.Id == "me" &&
				    (_googleDoc.UserPermission.Role == "owner" || _googleDoc.UserPermission.Role == "writer"))
					isAllowed = true;
			}
			if (!isAllowed) _isDocumentEditable = false;
		}

		internal void RetrieveGoogleContent(bool retrieveAnyway) {
			// When retrieveAnyway is false, existing content is kept; when it is true, a new
			// content object is created and downloaded.
			if (_content == null || retrieveAnyway) {
				_content = new GoogleNbEntryContent(this, _googleDoc, _driveService, _index, this, _settings);
				((GoogleNbEntryContent)_content).RetrieveGoogleContent();
			}
		}
	}
}
