/*
 * Handles the Notes side of contact syncing. SavePhoto stores a photo stream in a document as an
 * embedded rich-text object, going through a temporary file. GetContactDatabase opens the address
 * book that settings select and checks that it has a ($People) view. GetContIndexText and
 * ResetContIndexText open that database only long enough to read the stored contacts index text or
 * to overwrite it with an empty index.
 */
using System;
using System.IO;
using ValbeRix.Domino;

namespace ValbeRix.Contacs.Lotus
{
	public class LotusHelper
	{
		/// <summary>
		/// Does nothing unless photo syncing is on, and clears the Google keep-photo flag for the
		/// contact. A null photo removes the photo items only when ContPhotoSynced is set;
		/// otherwise the items are replaced.
		/// </summary>
		internal static void SavePhoto(NotesDocument doc, Stream photo, string itemName, string photoName, string googleId, ContactsIndex pairs, Settings settings)
		{
			if (!settings.ContNeedSyncPhotos) 
				return;

			if (!string.IsNullOrEmpty(googleId)) 
				pairs.SetKeepGooglePhoto(googleId, false);

			if (photo == null)
			{
				if (settings.ContPhotoSynced)
				{
					doc.RemoveItem(itemName);
					doc.RemoveItem("SmilePhotoName");
					doc.RemoveItem("SmilePhotoSet");
				}
				return;
			}

			// write photo to temp file
			string tempFilePath = Path.Combine(Path.GetTempPath(), photoName);
			// FileMode.CreateNew throws when the file exists, so a leftover temp file with the
			// same name is deleted first.
			if (File.Exists(tempFilePath))
				File.Delete(tempFilePath);

			using (FileStream fs = new FileStream(tempFilePath, FileMode.CreateNew))
			{
				// The stream is rewound and so must be seekable; it is copied in 4096-byte chunks
				// until Read returns 0.
				photo.Position = 0;
				byte[] data = new byte[4096];
				int read;
				do
				{
					read = photo.Read(data, 0, data.Length);
					fs.Write(data, 0, read);
				} while (read > 0);
				fs.Close();
			}

			// The old item is removed first so that CreateRTItem starts a fresh item. The document
			// is not saved here.
			doc.RemoveItem(itemName);
			doc.RemoveItem("SmilePhotoSet");

			// The embedding happens in EmbedObject; the empty block only ensures that both Notes
			// handles are disposed.
			using (NotesRichTextItem item = doc.CreateRTItem(itemName))
			using (NotesEmbeddedObject obj = item.EmbedObject(true, string.Empty, tempFilePath, string.Empty))
			{
			}
		}

		/// <summary>
		/// Return contact address book
		/// </summary>
		public static NotesDatabase GetContactDatabase(Settings settings)
		{
			NotesDatabase db = null;

			// Check if user had selected MailDb database fore address book, but disabled both calendar and task
			if (settings.ConLotusDbType == AddrBookType.MailDatabase && !settings.CalendarEnabledComp && !settings.TskEnabledComp)
				throw new AldemexException(Lang.Log_LHelperContMailDbError, string.Empty);

			// init appropriate lot address book
			if (settings.ConLotusDbType == AddrBookType.LocalMainAddressBook)
			{
				db = ValbeRix.LotusHelper.GetLocalAddrBook(settings);
			}
			else if (settings.ConLotusDbType == AddrBookType.MailDatabase)
			{
				db = ValbeRix.LotusHelper.OpenMailDatabase(settings);
			}
			else if (settings.ConLotusDbType == AddrBookType.ManualDatabase)
			{
				ValbeRix.LotusHelper.ConnectLotusNotes(settings);
				// An empty server name opens the database locally.
				db = NotesSession.Current.GetDatabase(settings.ContLotusIsLocalDb ? string.Empty : settings.ContLotusServer, settings.ContLotusDatabase, false);
				try
				{
					// Creating a document probes whether the database can be used; any failure is
					// rethrown with the server, the database path and the inner message.
					db.CreateDocument();
				}
				catch (Exception ex)
				{
					throw new AldemexException(string.Format(Lang.Log_LHelperCantOpenLnDb, settings.ContLotusServer, settings.ContLotusDatabase, ex.Message, ex.InnerException == null ? string.Empty : "\nInner exceptio: " + ex.InnerException.Message), string.Empty);
				}
			}
			else
				throw new AldemexException(string.Format(Lang.Log_LHelperContUnexpDbType, settings.ConLotusDbType), string.Empty);

			if (db == null)
				throw new AldemexException(Lang.Log_LHelperContCantOpenContDb, string.Empty);

			// Opens the database if needed and fails if it still is not open.
			if (!db.IsOpen())
				db.Open();
			if (!db.IsOpen())
				throw new AldemexException(Lang.Log_LHelperContCantOpenContDb, string.Empty);

			// The ($People) view is only checked and then disposed; the open database goes back to
			// the caller, who must dispose it.
			using (NotesView view = db.GetView("($People)", true))
			{
				if (view == null)
					throw new AldemexException(Lang.Log_LHelperContViewPeopleNull, string.Empty);
			}

			return db;
		}

		public static string GetContIndexText(Settings settings)
		{
			string txt;
			using (NotesDatabase db = GetContactDatabase(settings))
			{
				// The index is built only for its out text; the instance itself is discarded.
				new ContactsIndex(db, settings, true, out txt);
			}

			return txt;
		}

		public static void ResetContIndexText(Settings settings)
		{
			using (NotesDatabase db = GetContactDatabase(settings))
			{
				// A newly built, empty index is saved into the database.
				ContactsIndex emptyIndex = new ContactsIndex();
				emptyIndex.Save(db, settings, false);
			}
		}
	}
}
