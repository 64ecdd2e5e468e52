using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    /// <summary>
    /// Adds up to three postal addresses, in the order work, home, other.
    /// </summary>
    internal class LotusContactPostAddr : BaseContactPostAddr
    {
        protected readonly NotesDocument _lotusDoc;    //lotus document

        public LotusContactPostAddr(NotesDocument lotusDoc, LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;

            var todebug = new AldemexDebugger(SyncType.Types.Contacts, "LotusContactPostAddr.ctr");

            //1. Заполнение рабочего адреса
            AddLnPostAddr(AddressType.Work, "OfficeCountry", "OfficeZip",
                          "OfficeState", "OfficeCity", "OfficeStreetAddress");

            //2. Заполнение "милого дому" адреса
            AddLnPostAddr(AddressType.Home, "Country", "Zip", "State", "City", "StreetAddress");

            //3. Заполнение прочего адреса
            AddLnPostAddr(AddressType.Other, "OtherCountry", "OtherZip",
                          "OtherState", "OtherCity", "OtherStreetAddress");

            todebug += "#1";
        }

        /// <summary>
        /// Заполнение адреса
        /// </summary>
        protected void AddLnPostAddr(AddressType addrType, string countryFld, 
                                     string zipFld, string stateFld, string cityFld, string streetaddressFld)
        {
            //Значения атрибутов в кодировке GoogleApi
            string cond = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, countryFld)[0].Trim());
            string zizi = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, zipFld)[0].Trim());
            string stst = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, stateFld)[0].Trim());
            string city = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, cityFld)[0].Trim());
            string stradd = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, streetaddressFld)[0].Trim());

            //Если все значения пусты, то не заполняем адрес
            if (string.IsNullOrEmpty(cond) && string.IsNullOrEmpty(zizi) && string.IsNullOrEmpty(stst) && string.IsNullOrEmpty(city) && string.IsNullOrEmpty(stradd)) return;

            _addrList.Add(new KeyValuePair<AddressType, Address>(addrType, new Address(cond, zizi, stst, city, stradd)));
        }
    }
}
