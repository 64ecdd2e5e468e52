/*
 * Saves a ContactsIndex as XML and loads it back, through IXmlSerializable under a Data root. Each
 * index key becomes one Pair element that holds the Google id, the Notes id, link, replica id,
 * full names, groups, both sync times and the photo flags. WriteXml writes elements in a fixed
 * order. ReadXml reads them back in that same order, checking reader.Name before each optional
 * element. It accepts groups either as a comma-separated LotusGroups element or as LotusGrp
 * children carrying id attributes. Serialize and Deserialize wrap the index in this class and pass
 * it through XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
	[XmlRoot("Data")]
	public class ContactsSerializer <T> : IXmlSerializable where T : ContactsIndex, new()
	{
		/// <summary>
		/// XmlSerializer needs this constructor; it creates the empty index that ReadXml fills.
		/// </summary>
		public ContactsSerializer()
		{
			index = new T();
		}

		public ContactsSerializer(T dictionary)
		{
			index = dictionary;
		}
		private T index;
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ContactsSerializer<T>));

		// -----------------------------------------------------------------------------------------------------

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		// XmlSerializer calls this function to deserialize the object.

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Moves past the Data root element that XmlSerializer leaves the reader on.
			reader.Read();
			reader.ReadStartElement("Pairs");

			// Each pass consumes one Pair element; the loop stops at the closing Pairs tag.
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				reader.ReadStartElement("Pair");

				// GoogleId, LotusId and GoogleLink are read unconditionally and in this order, so
				// a Pair without them makes ReadElementString throw and the whole deserialization
				// fails.
				string googleId = reader.ReadElementString("GoogleId");
				string lotusId = reader.ReadElementString("LotusId");

				string googleLink = reader.ReadElementString("GoogleLink");

				string lotusReplicId = string.Empty;
				// Optional elements are detected by name at the current position, so they are only
				// recognised in the order WriteXml produces.
				if (reader.Name == "LotusReplicaId")
					lotusReplicId = reader.ReadElementString("LotusReplicaId");

				string lotusFullNames = string.Empty;
				if (reader.Name == "LotusFullNames")
					lotusFullNames = reader.ReadElementString("LotusFullNames");

				Dictionary<string, string> lotusGroup = new Dictionary<string, string>();
				if (reader.Name == "LotusGroups")
				{
					string groups = reader.ReadElementString("LotusGroups");

					if (!string.IsNullOrEmpty(groups))
					{
						// Names from the comma-separated form are added once each with an empty
						// id.
						string[] names = groups.Split(',');
						foreach (string item in names)
							if (!lotusGroup.ContainsKey(item))
								lotusGroup.Add(item, string.Empty);
					}
				}

				if (reader.Name == "LotusGrp")
				{
					reader.ReadStartElement("LotusGrp");
					// The id attribute must be read before ReadElementString moves past the
					// element. Empty names are skipped, and the first id seen for a name wins over
					// later duplicates, including entries from LotusGroups.
					while (reader.Name == "LotusGroup" && reader.NodeType != XmlNodeType.EndElement)
					{
						string id = reader.GetAttribute("id");
						string groupName = reader.ReadElementString("LotusGroup");
						if (!string.IsNullOrEmpty(groupName) && !lotusGroup.ContainsKey(groupName))
							lotusGroup.Add(groupName, id);
					}

					// An empty <LotusGrp/> has no end tag to consume, so the end element is read
					// only when the reader is actually on it.
					if (reader.Name == "LotusGrp" && reader.NodeType == XmlNodeType.EndElement)
						reader.ReadEndElement();
				}

				// If a sync time cannot be read or parsed, a warning naming the Google id is
				// logged and the pair is still added below, without the values that follow.
				try
				{
					reader.ReadStartElement("LotusSyncTime");
					// The exact format, with a literal Z, matches what WriteXml writes. The Notes
					// time is then converted through TimeZoneHelper toward the local zone id, and
					// the Google time at 251 toward TZConsts.GtmTimeZone.
					DateTime lotusSyncTime = DateTime.ParseExact(reader.ReadContentAsString(), "yyyy-MM-ddTHH:mm:ss.fffZ", null, DateTimeStyles.AdjustToUniversal);
					reader.ReadEndElement();
					lotusSyncTime = TimeZoneHelper.ConvertZone(lotusSyncTime, TimeZone.CurrentTimeZone.StandardName, null, true, TimeZoneInfo.Local.Id);
					// The sync times are keyed by lotusId and googleId before AddPair runs.
					this.index.ReplaceLotusSyncTime(lotusId, lotusSyncTime, false, false, null);

					reader.ReadStartElement("GoogleSyncTime");
					DateTime googleSyncTime = DateTime.ParseExact(reader.ReadContentAsString(), "yyyy-MM-ddTHH:mm:ss.fffZ", null, DateTimeStyles.AdjustToUniversal);
					reader.ReadEndElement();
					googleSyncTime = TimeZoneHelper.ConvertZone(googleSyncTime, TimeZone.CurrentTimeZone.StandardName, null, true, TZConsts.GtmTimeZone);
					this.index.ReplaceGoogleSyncTime(googleId, googleSyncTime, false, null);

					if (reader.Name == "GooglePhotoEtag")
						this.index.ReplaceGooglePhotoEtag(googleId, reader.ReadElementString("GooglePhotoEtag"));

					// Short-circuit evaluation means the element is consumed only when it is
					// present; any value other than "true" leaves the flag unset.
					if (reader.Name == "KeepGooglePhoto" && reader.ReadElementString("KeepGooglePhoto") == "true")
						this.index.SetKeepGooglePhoto(googleId, true);
				}
				catch (Exception ex)
				{
					log.WarnFormat(Lang.Log_ContSerCantDesSyncTime, googleId, ex.Message);
				}

				// Closes the Pair element so the loop resumes at the next Pair or at the closing
				// Pairs tag.
				if (reader.NodeType == XmlNodeType.EndElement)
					reader.ReadEndElement();

				index.AddPair(googleId, lotusId, googleLink, lotusFullNames, lotusReplicId, lotusGroup);
			}

			reader.ReadEndElement();
		}

		// Called by XmlSerializer to serialize our object.

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("Pairs");

			// Keys of the index are Google ids, and the indexer gives the paired Notes id; missing
			// link, replica id and full names are written as empty strings so the reader always
			// finds them.
			foreach (string googleId in index.Keys)
			{
				string lotusId = index[googleId];

				writer.WriteStartElement("Pair");
				writer.WriteElementString("GoogleId", googleId);
				writer.WriteElementString("LotusId", lotusId);
				writer.WriteElementString("GoogleLink", index.GoogleLinks.ContainsKey(googleId) ? index.GoogleLinks[googleId] : string.Empty);
				writer.WriteElementString("LotusReplicaId", index.LotusReplicaId.ContainsKey(googleId) ? index.LotusReplicaId[googleId] : string.Empty);
				writer.WriteElementString("LotusFullNames", index.LotusFullNames.ContainsKey(googleId) ? index.LotusFullNames[googleId] : string.Empty);

				if (index.LotusGroups.ContainsKey(googleId))
					StringUtils.SortStringDictionaryByKey(index.LotusGroups[googleId]);

				// LotusGrp is written only when the index holds groups for this id; LotusGroups is
				// never written here and is only read.
				if (index.LotusGroups.ContainsKey(googleId))
				{
					writer.WriteStartElement("LotusGrp");
					foreach (KeyValuePair<string, string> pair in index.LotusGroups[googleId])
					{
						writer.WriteStartElement("LotusGroup");
						writer.WriteAttributeString("id", pair.Value);
						writer.WriteValue(pair.Key);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				// A missing time is written as DateTime.MinValue converted to UTC, using the same
				// format that ReadXml parses.
				writer.WriteElementString("LotusSyncTime", (index.LotusSyncTimes.ContainsKey(lotusId) ? index.LotusSyncTimes[lotusId] : DateTime.MinValue).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));
				writer.WriteElementString("GoogleSyncTime", (index.GoogleSyncTimes.ContainsKey(googleId) ? index.GoogleSyncTimes[googleId] : DateTime.MinValue).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));

				// An empty etag and a false keep-photo flag are left out entirely, which ReadXml
				// treats as no etag and no flag.
				if (index.GooglePhotoEtag.ContainsKey(googleId) && !string.IsNullOrEmpty(index.GooglePhotoEtag[googleId]))
					writer.WriteElementString("GooglePhotoEtag", index.GooglePhotoEtag[googleId]);

				if (index.KeepGooglePhoto.ContainsKey(googleId) && index.KeepGooglePhoto[googleId])
					writer.WriteElementString("KeepGooglePhoto", "true");

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Serialize the index to the given writer
		/// </summary>
		/// <param name="dictionary">Dictionary with content to serialize</param>
		/// <param name="textWriter">The output stream</param>
		public static void Serialize(T dictionary, TextWriter textWriter)
		{
			ContactsSerializer<T> cs = new ContactsSerializer<T>(dictionary);
			XmlSerializer ser = new XmlSerializer(typeof(ContactsSerializer<T>));
			ser.Serialize(textWriter, cs);
		}

		/// <summary>
		/// Deserialize the index from the given reader
		/// </summary>
		/// <param name="textReader">The input stream</param>
		/// <returns>The deserialized object</returns>
		public static T Deserialize(TextReader textReader)
		{
			XmlSerializer ser = new XmlSerializer(typeof(ContactsSerializer<T>));
			ContactsSerializer<T> cs = (ContactsSerializer<T>)ser.Deserialize(textReader);
			// Returns the index that ReadXml filled inside the deserialized wrapper.
			return cs.index;
		}
	}
}
