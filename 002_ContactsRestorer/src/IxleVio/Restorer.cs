/*
 * Loads a JSON backup of Google People contacts, shows them as grid rows, and recreates the chosen
 * ones in the signed-in account. The constructor signs in through the People service and collects
 * the display names the account already has. ChangeContacts reads a backup file and fills two
 * dictionaries keyed by position strings. SetGridData turns those entries into GridContact rows,
 * pre-checking only names the account lacks. RestoreContact and RestoreContacts take those row
 * keys, so ChangeContacts must run first; they send batch-create requests and can upload photos
 * for the new people.
 */
using Google.Apis.PeopleService.v1.Data;
using Google.Apis.PeopleService.v1;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using Ionic.Zlib;
using ContactsRestorer.Restoring;
using ValbeRix.Utils;
using ValbeRix.Google.Service;
using ValbeRix;
using Google.Apis.Json;
using System.Security.AccessControl;

using File = System.IO.File;
using System.Text;
using ValbeRix.Contacs;
using static ValbeRix.Contacs.ContactsEngine;
using System.Threading;
using Google.Apis.Auth.OAuth2;

namespace IxleVio
{
    public class Restorer
    {
        private readonly Form _parentForm;
        private readonly Settings _settings;

        /// <summary>
        /// Maps each loaded contact to its position key ("0", "1", ...); SetGridData builds rows
        /// from this map.
        /// </summary>
        private List<Person> _contacts;
        private Dictionary<Person, string> _contactsDictByCon;
        /// <summary>
        /// Inverse of _contactsDictByCon; the restore methods look up grid row keys here and throw
        /// on an unknown key.
        /// </summary>
        private Dictionary<string, Person> _contactsDictByPath;
        /// <summary>
        /// Distinct display names of contacts already in the account, filled once by the
        /// constructor and compared against backup names by SetGridData.
        /// </summary>
        private List<string> _prevContacts;
        private PeopleServiceService _contReq;
        static GroupsEngine _groups;

        public List<GridContact> GridContacts = new List<GridContact>();

        /// <summary>
        /// InitService has to run before GetPrevContacts, because GetPrevContacts issues its
        /// requests through the _contReq field that InitService sets.
        /// </summary>
        public Restorer(Form parentForm)
        {
            _parentForm = parentForm;
            _settings = new Settings(false);
            InitService();
            GetPrevContacts(_contReq);

        }

        internal void InitService()
        {
            try
            {
                // Authorization can involve another window, so the finally block brings the form
                // back to the front whether this succeeds or throws.
                var googleAuthOptions = GoogleAuthHelper.CreateServiceInitiator(_settings, false, false, CancellationToken.None, null, null, _parentForm);
                _contReq = ContactsEngine.CreateContactRequest(googleAuthOptions);
            }
            finally
            {
                FocusCurrentWindow(_parentForm);
            }
        }

        public static void FocusCurrentWindow(Form form)
        {
            // Setting TopMost on and then off lifts the form above other windows without leaving
            // it pinned on top.
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }

        #region FileManage
        public static List<string> GetBackupFiles()
        {            
            var backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AldeMex\\ContactBackups");
            Directory.CreateDirectory(backupFolder); // a first start has no backup folder yet
            // FindFiles searches subfolders too; only its full paths are kept here, and the
            // encryption flags are dropped.
            return new List<string>(FindFiles(backupFolder).Keys);
        }

        /// <summary>
        /// Expects names ending in "_user_dateTtime.ext"; a file with no underscore shows no user.
        /// For example "x_bob_2020-01-02T10.json" gives "bob 2020-01-02".
        /// </summary>
        public static List<string> GetViewFiles(List<string> backUpFiles)
        {
            var retList = new List<string>();
            foreach (var bcFile in backUpFiles)
            {
                var splitted = bcFile.Split('_');
                var user = splitted.Length > 1 ? splitted[splitted.Length - 2] : "";
                var date = splitted[splitted.Length - 1].Split('.')[0].Split('T')[0];
                var view = $"{user} {date}";
                retList.Add(view);
            }
            return retList;
        }
        #endregion

        public void ChangeContacts(string fileName)
        {
            // Replaces both dictionaries with the new file's contents, so keys from an earlier
            // file no longer refer to the same contacts.
            _contacts = GetAllContacts(out _contactsDictByCon, out _contactsDictByPath, fileName);
            SetGridData();
        }

        private static List<Person> GetAllContacts(out Dictionary<Person, string> contactsDict, out Dictionary<string, Person> contactsDictByPath, string fileName)
        {
            return GetContactsFromFiles(fileName, out contactsDict, out contactsDictByPath);
        }

        #region Get contacts

        /// <summary>
        /// A file that cannot be read leaves fileTxt empty. A deserialization failure is swallowed
        /// and the method returns an empty list. If the failure happens inside the loop, the
        /// dictionaries stay partly filled.
        /// </summary>
        private static List<Person> GetContactsFromFiles(string file, out Dictionary<Person, string> contactsDict, out Dictionary<string, Person> contactsDictByPath)
        {
            var contacts = new List<Person>();
            contactsDict = new Dictionary<Person, string>();
            contactsDictByPath = new Dictionary<string, Person>();
            string fileTxt = "";
            try
            {
                var bytes = File.ReadAllBytes(file);
                fileTxt = new StringReader(Encoding.UTF8.GetString(bytes)).ReadToEnd();
                var readerString = new StringReader(Encoding.UTF8.GetString(bytes));
            }
            catch (Exception e) { }
            try
            {
                contacts = NewtonsoftJsonSerializer.Instance.Deserialize<List<Person>>(fileTxt);
                if (contacts == null)
                    return new List<Person>();

                // Contacts are keyed by their position, so two contacts with the same name stay
                // apart. A contact with null or empty Names can be neither shown nor restored, so
                // it is skipped.
                foreach (var cont in contacts)
                {
                    if (cont.Names == null || cont.Names.Count == 0)
                        continue;
                    // The key is the number of named contacts seen so far, so nameless entries
                    // take no key: for [Ann, nameless, Bo], Ann gets "0" and Bo gets "1".
                    var path = contactsDictByPath.Count.ToString();
                    // A contact already present under Person equality still gets a path entry, but
                    // keeps its first key here and so shows as only one grid row.
                    if (!contactsDict.ContainsKey(cont))
                    {
                        contactsDict.Add(cont, path);
                    }
                    contactsDictByPath.Add(path, cont);
                }
            }
            catch
            {

            }

            return contacts;

        }
        #endregion

        #region GetContacts
        /// <summary>
        /// Returns null when the file is missing or cannot be deserialized.
        /// </summary>
        private static ContactsIndex GetIndexFromFile(string filePath)
        {
            ContactsIndex index = null;
            if (index == null && File.Exists(filePath))
            {
                try
                {
                    var bytes = File.ReadAllBytes(filePath);
                    var reader = new StringReader(Encoding.UTF8.GetString(bytes)).ReadToEnd();
                    index = ContactsSerializer<ContactsIndex>.Deserialize(new StringReader(Encoding.UTF8.GetString(bytes)));
                }
                catch (Exception e) { }
            }
            return index;
        }
        private static Person GetContactFromFiles(string filePath, bool isFileEncrypted)
        {
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // With no resolver, external resources referenced by a DTD are not fetched, even
            // though DTD parsing is enabled.
            readerSettings.XmlResolver = null;
            readerSettings.DtdProcessing = DtdProcessing.Parse;
            XmlDocument doc = new XmlDocument();
            using (var fs = new FileStream(filePath, FileMode.Open))
            {
                if (isFileEncrypted)
                {
                    MemoryStream memoryStream = new MemoryStream();
                    RijndaelHelper.Decrypt(fs, memoryStream);
                    // Decrypt writes into memoryStream and leaves its position at the end, so it
                    // must be rewound before decompression can read anything.
                    memoryStream.Position = 0;
                    using (var z = new GZipStream(memoryStream, CompressionMode.Decompress))
                    {
                        var r = XmlReader.Create(z, readerSettings);
                        doc.Load(r);
                    }
                }
                else
                {
                    var reader = XmlReader.Create(fs, readerSettings);
                    doc.Load(reader);
                }
            }

            var contact = new Person();

            // Only children of top-level elements are passed on, so nodes nested deeper are
            // reached only if AddXmlNode visits them itself.
            foreach (XmlNode parentNode in doc.ChildNodes)
            {
                if (parentNode is XmlElement)
                    foreach (XmlNode node in parentNode.ChildNodes)
                    {
                        AddXmlNode(contact, node);
                    }
            }

            return contact;
        }

        static void AddXmlNode(Person contact, XmlNode node)
        {

            if (node == null) return;
        }
        static void AddContactReleation(Person contact, XmlNode node)
        {
            var rel = GetAttr(node, "rel");
            string val = node.InnerText;
            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(val))
                return;
        }
        /// <summary>
        /// Both attributes must be non-empty, and contact.ClientData must already be a list, or Add
        /// throws.
        /// </summary>
        static void AddContactUserField(Person contact, XmlNode node)
        {
            var key = GetAttr(node, "key");
            var value = GetAttr(node, "value");
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
                return;

            contact.ClientData.Add(
                new ClientData
                {
                    Value = value,
                    Key = key,
                });
        }


        /// <summary>
        /// rel is required to accept the entry but is not stored; only href becomes the Url value.
        /// </summary>
        static void AddContactWebSite(Person contact, XmlNode node)
        {
            var rel = GetAttr(node, "rel");
            var href = GetAttr(node, "href");
            if (string.IsNullOrEmpty(rel) || string.IsNullOrEmpty(href))
                return;

            contact.Urls.Add(
                new Url
                {
                    Value = href,
                });
        }

        #endregion

        /// <summary>
        /// Recurses into every subfolder before listing this folder's ".json" files, marking each
        /// one true; a path already collected is not added again.
        /// </summary>
        private static Dictionary<string, bool /*is encrypted*/> FindFiles(string path)
        {
            var retDict = new Dictionary<string, bool>();

            foreach (var dir in Directory.GetDirectories(path))
            {
                foreach (var pair in FindFiles(Path.Combine(path, dir)))
                {
                    if (!retDict.ContainsKey(pair.Key))
                        retDict.Add(pair.Key, pair.Value);
                }
            }
            Dictionary<string, bool> extensions = new Dictionary<string, bool>();
            extensions.Add(".json", true);

            foreach (var pair in extensions)
            {
                foreach (var file in Directory.GetFiles(path, $"*{pair.Key}"))
                {
                    if (!retDict.ContainsKey(file))
                        retDict.Add(file, pair.Value);
                }
            }
            return retDict;
        }

        /// <summary>
        /// Linear scan by exact name; returns null when the attribute is absent.
        /// </summary>
        private static string GetAttr(XmlNode node, string attrName)
        {
            foreach (XmlNode attr in node.Attributes)
            {
                if (attr.Name == attrName)
                    return attr.Value;
            }
            return null;
        }

        /// <summary>
        /// Every key has non-empty Names, because the loader skips nameless contacts, so the first
        /// name's display name is used. Rows with an empty label are dropped. CbColumn is true only
        /// for names the account lacks: with backup "Ann" and "Bo" and account "Ann", Bo is checked
        /// and Ann is not.
        /// </summary>
        private void SetGridData()
        {
            GridContacts.Clear();

            foreach (var item in _contactsDictByCon)
            {
                var display = item.Key.Names != null ? item.Key.Names[0].DisplayName : item.Key.EmailAddresses != null ? item.Key.EmailAddresses[0].DisplayName : null;

                if (!string.IsNullOrEmpty(display))
                    GridContacts.Add(new GridContact { Path = item.Value, CbColumn = !_prevContacts.Contains(display), ContactColumn = display });
            }
        }

        private void GetPrevContacts(PeopleServiceService contReq)
        {
            _prevContacts = new List<string>();
            // Uses the _contReq field; the contReq parameter is not read.
            var request = _contReq.People.Connections.List("people/me");
            // The People API connections list needs personFields to say which fields to return.
            request.PersonFields = String.Join(",", SettingsHelper.PeopleFieldsToGet);

            var contacts = new List<Person>();
            // An empty token asks for the first page; the loop keeps going while the response
            // gives a non-empty NextPageToken.
            string pageToken = "";

            do
            {
                request.PageToken = pageToken;
                var peopleResponse = request.Execute();
                pageToken = peopleResponse.NextPageToken;
                contacts.AddRange(EnumContacts(peopleResponse));
            }
            while (!String.IsNullOrEmpty(pageToken));

            foreach (var cont in contacts)
            {
                // Uses the first name's display name, else the first email's, else none.
                string display = cont.Names != null ? cont.Names[0].DisplayName : cont.EmailAddresses?.Count > 0 ? cont.EmailAddresses[0].DisplayName : null;
                // Matching is by display name only, so a different person with the same name
                // counts as already present.
                if  (!(string.IsNullOrEmpty(display)) && !_prevContacts.Contains(display))
                    _prevContacts.Add(display);
            }
        }

        /// <summary>
        /// A null Connections list counts as an empty page. Contacts whose metadata is missing are
        /// kept; only those marked deleted are dropped.
        /// </summary>
        private List<Person> EnumContacts(ListConnectionsResponse people)
        {
            var retList = new List<Person>();
            if (people.Connections == null)
            {
                return retList;
            }
            foreach (var contact in people.Connections)
            {
                if (contact.Metadata?.Deleted != true)
                    retList.Add(contact);
            }
            return retList;
        }

        public void RestoreContact(string contPath)
        {
            var contact = _contactsDictByPath[contPath];
            Person contactToCreate = new Person();
            // This shares the backup contact's Names list, so clearing Metadata below also changes
            // the objects held in _contactsDictByPath.
            contactToCreate.Names = contact.Names;
            foreach (var name in contactToCreate.Names)
                name.Metadata = null;
            var entry = new ContactToCreate { ContactPerson = contactToCreate };

            var contTocreateItems = new BatchCreateContactsRequest()
            {
                Contacts = new List<ContactToCreate>() { entry },
            };
            var res = _contReq.People.BatchCreateContacts(contTocreateItems).Execute();
        }

        /// <summary>
        /// Maps each chosen contact and sends a batch once the list holds more than 100 entries, so
        /// 250 contacts go out as 101, 101 and 48. With no selection, CreateGoogleContacts still
        /// runs once with an empty list. Only the last batch's result is returned.
        /// </summary>
        public bool RestoreContacts(List<string> contacts, bool restorePhotos, Func<int, bool> updateFunc)
        {
            var photosToCont = new Dictionary<string, List<Photo>>();
            var contList = new List<ContactToCreate>();
            BatchCreateContactsRequest contListTemp = new BatchCreateContactsRequest();
            contListTemp.ReadMask = String.Join(",", SettingsHelper.PeopleFieldsToUpdate);
            foreach (var contPath in contacts)
            {
                var contact = _contactsDictByPath[contPath];
                var photos = contact.Photos?.ToList();
                var contactToCreate = ContactMapper.MapPerson(contact);
                // Photos are keyed by the first display name: a later contact with the same name
                // overwrites the entry. CreateGoogleContacts later looks them up by the name the
                // server returns.
                photosToCont[contactToCreate.Names[0].DisplayName] = photos;
                var entry = new ContactToCreate { ContactPerson = contactToCreate };
                contList.Add(entry);           
                if (contList.Count <= 100) continue;

                CreateGoogleContacts(contList, photosToCont, restorePhotos, updateFunc);
                contList.Clear();
            }

            var contTocreateItems = new BatchCreateContactsRequest()
            {
                Contacts = contList.ToList(),
                ReadMask = String.Join(",", SettingsHelper.PeopleFieldsToUpdate),
            };
            return CreateGoogleContacts(contList, photosToCont, restorePhotos, updateFunc);
        }

        /// <summary>
        /// Sends one batch create and pairs each created person's first display name with its
        /// resource name. For each created contact, it may upload the first backed-up photo, then
        /// reports progress with updateFunc(1). Any exception shows a message box and returns
        /// false. People created before the failure stay created, and progress already reported
        /// stands.
        /// </summary>
        private bool CreateGoogleContacts(
            List<ContactToCreate> contactsToAdd,
            Dictionary<string, List<Photo>> photosToCont,
            bool restorePhotos,
            Func<int, bool> updateFunc)
        {
            var contTocreateItems = new BatchCreateContactsRequest()
            {
                Contacts = contactsToAdd,
                ReadMask = String.Join(",", SettingsHelper.PeopleFieldsToUpdate),
            };
            List<Tuple<string, string>> createdContacts = new List<Tuple<string, string>>();
            try
            {
                var contRes = _contReq.People.BatchCreateContacts(contTocreateItems).Execute();
                // Names[0] on the returned people depends on the read mask returning names.
                createdContacts.AddRange(contRes.CreatedPeople.Select(x => new Tuple<string, string>(x.Person.Names[0].DisplayName, x.Person.ResourceName)).ToList());

                foreach (var createdContact in createdContacts)
                {
                    // The indexer throws for a name not recorded in photosToCont; that exception
                    // ends the batch through the catch below.
                    if (restorePhotos && photosToCont[createdContact.Item1] != null && photosToCont[createdContact.Item1].Count > 0)
                    {
                        // Downloads the image from the URL stored in the backup and re-sends its
                        // bytes as base64, because the photo update takes image data, not a link.
                        var url = photosToCont[createdContact.Item1][0].Url;
                        byte[] img;
                        using (var wc = new System.Net.WebClient())
                            img = wc.DownloadData(url);

                        string photoBase64 = System.Convert.ToBase64String(img);
                        var photoRequest = new UpdateContactPhotoRequest()
                        {
                            PersonFields = "photos",
                            PhotoBytes = photoBase64
                        };

                        // Item2 is the new person's resource name, so the photo goes to the
                        // contact just created.
                        var r1 = _contReq.People.UpdateContactPhoto(photoRequest, createdContact.Item2).Execute();

                    }

                    updateFunc(1);
                }               
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString(), "AldeMex Restorer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

    }
}
