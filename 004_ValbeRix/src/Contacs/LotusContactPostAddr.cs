/*
 * Builds a contact's postal addresses from a Lotus Notes document. The constructor calls
 * AddLnPostAddr once each for work, home and other, naming the country, zip, state, city and
 * street items of that kind. Each part is the trimmed first item value passed through
 * StringUtils.FixStringBeforeGoogle. An address is added to _addrList only when some part is
 * non-empty, so the constructor adds at most three entries, in work, home, other order.
 */
using System.Collections.Generic;
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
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
            string country = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, countryFld)[0].Trim());
            string zip = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, zipFld)[0].Trim());
            string state = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, stateFld)[0].Trim());
            string city = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, cityFld)[0].Trim());
            string street = StringUtils.FixStringBeforeGoogle(LotusHelper.GetItemValueString(_lotusDoc, streetaddressFld)[0].Trim());

            //Если все значения пусты, то не заполняем адрес
            if (string.IsNullOrEmpty(country) && string.IsNullOrEmpty(zip) && string.IsNullOrEmpty(state) && string.IsNullOrEmpty(city) && string.IsNullOrEmpty(street)) return;

            // Address receives the parts in country, zip, state, city, street order, the same
            // order as this method's item-name parameters.
            _addrList.Add(new KeyValuePair<AddressType, Address>(addrType, new Address(country, zip, state, city, street)));
        }
    }
}
