/*
 * Fills the inherited miscellaneous contact data from a Lotus Notes document: groups, web sites,
 * job title, company, department, location, comment, custom fields and the photo. The constructor
 * runs these in a fixed order. JobTitle, Department and Location join all their values with ", ",
 * while company and comment take the trimmed first value, and these texts go through
 * StringUtils.FixStringBeforeGoogle. Extra sites and custom fields come from items holding
 * "rel~|~value" entries. Groups combine Lotus categories and distribution lists as the settings
 * choose, and the photo is copied out through a temporary file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using ValbeRix.Domino;
using ValbeRix.Synchronzr;

namespace ValbeRix.Contacs
{
    internal class LotusContactOthers : BaseContactOthers
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(LotusContactOthers));

        private readonly NotesDocument _lotusDoc;    //lotus document

        /// <summary>
        /// Groups are filled first and the photo last; custom fields go in the order Custom1 to
        /// Custom3, then the GoogleExtraCusts entries.
        /// </summary>
        public LotusContactOthers(NotesDocument lotusDoc, Settings settings, LotusGroupsEngine lotusGroups,
                                  LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;

            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactOthers.ctr");

            //1.Группы
            GetLotusGroups(settings, lotusGroups);
            todebug += "#1 " + lotusDoc.UniversalID + " " +
                       String.Join(", ", LotusHelper.GetItemValueString(lotusDoc, "FullName").ToArray());

            //2. Заполнение _sites
            GetSites();

            todebug += "#2";

            //3. Заполнение поля "должности"
            var jobtle = String.Join(", ", LotusHelper.GetItemValueString(_lotusDoc, "JobTitle").ToArray());
            _jobTitle = StringUtils.FixStringBeforeGoogle(jobtle);

            //4. Заполнение компании
            var comp = LotusHelper.GetItemValueString(_lotusDoc, "CompanyName")[0].Trim();
            _companyName = StringUtils.FixStringBeforeGoogle(comp);

            //5. Заполнение отдела
            var deps = String.Join(", ", LotusHelper.GetItemValueString(_lotusDoc, "Department").ToArray());
            _department = StringUtils.FixStringBeforeGoogle(deps);

            //6. Заполнение Офиса
            var offices = String.Join(", ", LotusHelper.GetItemValueString(_lotusDoc, "Location").ToArray());
            _location = StringUtils.FixStringBeforeGoogle(offices);

            //7. Заполнение комментарий
            var coms = LotusHelper.GetItemValueString(_lotusDoc, "Comment")[0].Trim();
            _comment = StringUtils.FixStringBeforeGoogle(coms);

            todebug += "#3";

            //8. Заполнение Кастом-полей
            for (int i = 1; i <= 3; i++)
            {
                // An empty CLabel falls back to "Custom i"; all Custom values are joined with ", "
                // and the pair is added only when that text is non-empty. Example: empty CLabel2
                // and Custom2 = ["a", "b"] give ("Custom 2", "a, b"). These labels and values skip
                // FixStringBeforeGoogle.
                string lb = LotusHelper.GetItemValueString(_lotusDoc, "CLabel" + i)[0].Trim();
                if (String.IsNullOrEmpty(lb)) lb = "Custom " + i;

                string vl = String.Join(", ", LotusHelper.GetItemValueString(_lotusDoc, "Custom" + i).ToArray());
             
                if (!String.IsNullOrEmpty(vl)) _customs.Add(new KeyValuePair<string, string>(lb, vl));
            }
            todebug += "#4";

            //Дополнительные поля
            AddExtraCusts();

            //12. Фотография пердставителя
            todebug += "#5";

            GetLotusPhoto(settings);
            todebug += "#6";
        }

        /// <summary>
        /// Sites are (rel, url) string pairs: WebSite as "work" and blogSite as "blog", each only
        /// when non-empty, then every "rel~|~url" entry of GoogleExtraSites with both parts passed
        /// through the fix. Here the rel stays a plain string instead of being mapped to a type.
        /// </summary>
        private void GetSites()
        {
            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactOthers.GetSites");

            //1. Заполнение основного веб-сайта
            string web = LotusHelper.GetItemValueString(_lotusDoc, "WebSite")[0].Trim();
            if (!String.IsNullOrEmpty(web))
                _sites.Add(new KeyValuePair<string, string>("work",web));

            //2. Заполение блога
            string blog = LotusHelper.GetItemValueString(_lotusDoc, "blogSite")[0].Trim();
            if (!String.IsNullOrEmpty(blog))
                _sites.Add(new KeyValuePair<string, string>("blog", blog));

            todebug += "#1";
            var eSites = LotusHelper.GetItemValue<string>(_lotusDoc, "GoogleExtraSites", false);

            //3. Вспомогательный веб-сайт
            if (eSites != null)
                foreach (var eSite in eSites)
                {
                    var l = eSite.IndexOf("~|~");
                    // l > 0 needs a non-empty rel before "~|~"; other entries are skipped, and the
                    // url is trimmed before the fix.
                    if (l > 0)
                    {
                        var rel = eSite.Substring(0, l);
                        var val = eSite.Substring(l + "~|~".Length).Trim();

                        _sites.Add(new KeyValuePair<string, string>(StringUtils.FixStringBeforeGoogle(rel), StringUtils.FixStringBeforeGoogle(val))) ;
                    }
                }

            todebug += "#2";
        }

        /// <summary>
        /// Runs only when settings.ContNeedSyncPhotos is set. With no attachment or no temp file
        /// name _photo is left as it was; any exception is logged as a warning and sets _photo to
        /// null, so a photo failure does not stop the constructor.
        /// </summary>
        private void GetLotusPhoto(Settings settings)
        {
            /********************************
             * Метод отвечающий за экспорт фотографии контакта из Lotus Note 
             * в коллекцию «_photo».
             * */

            //Если синхронизация фотографий не включена, то сносим
            if( ! settings.ContNeedSyncPhotos) return;

            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactOthers.GetLotusPhoto");

            //1. Проверка наличия вложенного объекта в документе
            try
            {
                // The embedded object is disposed when the using block ends, after its file has
                // been extracted and copied.
                using (var photoObject = _lotusDoc.GetEmbeddedObject("ContactPhoto"))
                {
                    todebug += "#1";
                    if (photoObject == null) return;

                    todebug += "#2";

                    //2. Выделяем фоторафию во временный файл
                    string tmpName = LotusHelper.GetTempFileName();
                    if (!String.IsNullOrEmpty(tmpName))
                    {
                        todebug += "#3";

                        photoObject.ExtractFile(tmpName);

                        todebug += "#4";

                        //3. Преобразуем файл фотографии в коллекцию "MemoryStream"
                        using (var from = new FileStream(tmpName, FileMode.Open))
                        {
                            // The file is copied in 4096-byte chunks until Read returns 0; the
                            // last, zero-length Write adds nothing. The stream ends up positioned
                            // at its end, not rewound.
                            _photo = new MemoryStream();
                            var data = new byte[4096];
                            int bytesRead;
                            do 
                            {
                                bytesRead = from.Read(data, 0, data.Length);
                                _photo.Write(data, 0, bytesRead);
                            } while (bytesRead > 0);

                            from.Close();
                        }
                        // The temp file is deleted after the using block has closed the FileStream
                        // that had it open.
                        todebug += "#5";

                        //Фотографию сносим и забываем
                        File.Delete(tmpName);
                    }
                }
                todebug += "#6";
            }
            catch (Exception er)
            {
                _log.WarnFormat("Error in LotusContactOthers.GetLotusPhoto: {0}", er.Message);
                _photo = null;
            }
        }

        /// <summary>
        /// GoogleExtraCusts entries "label~|~value" are appended to _customs after the numbered
        /// custom fields; the label is kept as written, the value trimmed, neither goes through the
        /// fix, and entries without a label before "~|~" are skipped.
        /// </summary>
        private void AddExtraCusts()
        {
            var extraCusts = LotusHelper.GetItemValue<string>(_lotusDoc, "GoogleExtraCusts", false);
            if (extraCusts == null || !(extraCusts.Count > 0)) return;

            foreach (var ecust in extraCusts)
            {
                var i = ecust.IndexOf("~|~");
                if (i > 0)
                {
                    var rel = ecust.Substring(0, i);
                    var val = ecust.Substring(i + "~|~".Length).Trim();

                    _customs.Add(new KeyValuePair<string, string>(rel, val));
                }
            }
        }

        /// <summary>
        /// _groups maps names to ids. Categories are added when ContGroupType is Categories or
        /// Both, distribution-list groups when it is Groups or Both; categories go first, and a
        /// name already present is never replaced.
        /// </summary>
        private void GetLotusGroups(Settings settings, LotusGroupsEngine lotusGroups)
        {
            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactOthers.GetLotusGroups");

            /***************************************************
             * «Категории» Lotus по идее выполняют работу «Групп» в Google
             * Однако «Категории» не иммут идентификаторов категории. просто название.
             * 
             ***************************************************/
            if (settings.ContGroupType == ContactsGroupType.Categories || settings.ContGroupType == ContactsGroupType.Both)
            {
                todebug += "#1";

                //1. Сбор идентификаторов категорий из атрибута "CategoriesIds"
                var catIds = LotusHelper.GetItemValueString(_lotusDoc, "CategoriesIds");
                var categoryIdsByName = new Dictionary<string, string>();

                foreach (var catId in catIds)
                {
                    todebug += "#2";

                    // CategoriesIds entries are "name~id"; the name is upper-cased so lookups
                    // ignore case, and only the first id per name is kept. Example: "Clients~a1"
                    // then "CLIENTS~b2" give {"CLIENTS": "a1"}; entries without "~" or with an
                    // empty name are ignored.
                    if (catId.Contains("~"))
                    {
                        var splts = catId.Split('~');
                        if (splts.Length >= 2 && !String.IsNullOrEmpty(splts[0]) &&
                            !categoryIdsByName.ContainsKey(splts[0].ToUpper()))

                            //2. Если добавляем категорию с таким названием в первый раз
                            categoryIdsByName.Add(splts[0].ToUpper(), splts[1]);
                    }
                }

                //3. Заполнение «_groups» атрибутами "Categories"
                todebug += "#3";

                var cat = LotusHelper.GetItemValueString(_lotusDoc, "Categories");
                foreach (var c in cat)
                {
                    //4. Обработка категории ( убираем оставшиеся пробелы)
                    var cc = string.IsNullOrEmpty(c) ? "" : c.Trim();
                    // Each category is keyed by its trimmed text; its id comes from the
                    // upper-cased lookup or is empty when CategoriesIds has none, so " clients "
                    // gets key "clients" and id "a1" from the example above.
                    if (!String.IsNullOrEmpty(cc) && ! _groups.ContainsKey(cc))
                        _groups.Add(cc, categoryIdsByName.ContainsKey(cc.ToUpper()) ? categoryIdsByName[cc.ToUpper()] : "");
                }
            }

            todebug += "#4";

            /***************************************************        
             * Вхождения участника в группы на уровне списков рассылок
             ***************************************************/

            if (settings.ContGroupType == ContactsGroupType.Groups || settings.ContGroupType == ContactsGroupType.Both)
            {
                todebug += "#5";
                // Lists are matched by the trimmed first FullName value, empty when absent;
                // FindTiedGroups returns name-to-id pairs, and only names not already taken by
                // categories are added.
                var fullNames = LotusHelper.GetItemValue<string>(_lotusDoc, "FullName", true);
                var name = fullNames != null && fullNames.Count > 0 ? fullNames[0].Trim() : "";

                var gps = lotusGroups.FindTiedGroups(name);
                todebug += "#6";

                foreach (var gp in gps)
                    if (!_groups.ContainsKey(gp.Key)) _groups.Add(gp.Key, gp.Value);
            }

            todebug += "#7";
        }
    }
}
