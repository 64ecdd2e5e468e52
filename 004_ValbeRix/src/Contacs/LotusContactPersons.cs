/*
 * Fills the manager, assistant, spouse, children and other-persons fields of a contact from Lotus
 * Notes items, each passed through StringUtils.FixStringBeforeGoogle. Manager and Assistant hand
 * their whole value list to GetAbbreviated, Spouse only its trimmed first value, while Children
 * and GoogleExtraPersons go to the fix as lists.
 */
using ValbeRix.Domino;

namespace ValbeRix.Contacs
{
    internal class LotusContactPersons : BaseContactPersons
    {
        private readonly NotesDocument _lotusDoc;    //lotus document

        public LotusContactPersons(NotesDocument lotusDoc, LotusContact parent)
            : base(parent)
        {
            _lotusDoc = lotusDoc;

            //1. Заполеннние менеджера
            var man = LotusHelper.GetAbbreviated(LotusHelper.GetItemValueString(_lotusDoc, "Manager"));
            _manager = StringUtils.FixStringBeforeGoogle(man);

            //2. Заполнение имени ассистента
            var ast = LotusHelper.GetAbbreviated(LotusHelper.GetItemValueString(_lotusDoc, "Assistant"));
            _assistant = StringUtils.FixStringBeforeGoogle(ast);

            //3. Заполнене имени супруги
            string spos = LotusHelper.GetAbbreviated(LotusHelper.GetItemValueString(_lotusDoc, "Spouse")[0].Trim());
            _spouse = StringUtils.FixStringBeforeGoogle(spos);

            //4. Заполнение детей
            var cld = LotusHelper.GetItemValueString(_lotusDoc, "Children");
            _children = StringUtils.FixStringBeforeGoogle(cld);

            //5. Другие персоны
            var oth = LotusHelper.GetItemValueString(_lotusDoc, "GoogleExtraPersons");
            _others = StringUtils.FixStringBeforeGoogle(oth);
        }
    }
}
