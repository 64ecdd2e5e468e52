/*
 * Reads form-field values out of an HTML string by plain text search. HtmlParser strips line
 * breaks and may cut a form fragment into an HtmlForm, itself an HtmlParser. GetItemValue asks
 * those forms first, then scans the page, handing each "<input" tag to HtmlInput, which reads its
 * name and value attributes character by character.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValbeRix.Tasks
{
    //Minimalist html parser
    internal class HtmlParser
    {
        /// <summary>
        /// Holds the page with every \r and \n removed, so a tag split over lines is searched as
        /// one line.
        /// </summary>
        private string _html;
        
        public HtmlParser(string html) : this(html, true) { }

        /// <summary>
        /// Stays null until GetForms runs, and stays null in HtmlForm instances, so their
        /// GetItemValue goes straight to the input scan.
        /// </summary>
        private HtmlForm[] _forms = null;

        private HtmlParser(string html, bool getForms)
        {
            _html = html.Replace("\r", "").Replace("\n", "");
            if (getForms)
                GetForms();
        }

        /// <summary>
        /// Takes the text from the first "&lt;form" up to, but not including, the next
        /// "&lt;/form&gt;", so at most one form is collected; the array is built once and then
        /// reused.
        /// </summary>
        public HtmlForm[] GetForms()
        {
            if (_forms == null)
            {
                List<HtmlForm> forms = new List<HtmlForm>();
                int form_start_pos = _html.IndexOf("<form");
                if (form_start_pos > 0)
                {
                    int form_end_pos = _html.IndexOf("</form>", form_start_pos);
                    if (form_end_pos > form_start_pos)
                    {
                        string form_html = _html.Substring(form_start_pos, form_end_pos - form_start_pos);
                        if (!String.IsNullOrEmpty(form_html))
                            forms.Add(new HtmlForm(form_html));
                    }
                }
                _forms = forms.ToArray();
            }
            return _forms;
        }

        public string GetItemValue(string itemName)
        {
            int start_pos;

            // Forms are asked first, so an input inside the form wins over a same-named input
            // earlier on the page.
            if (_forms != null)
            {
                foreach (HtmlForm form in _forms)
                {
                    string value = form.GetItemValue(itemName);
                    if (value != null)
                        return value;
                }
            }

            start_pos = -1;
            int find_pos = 0;

            // Each pass cuts one tag from "<input" up to the next ">" and resumes there; a tag
            // with no ">" runs to the page end, and the next search then fails and ends the loop.
            while (start_pos < _html.Length)
            {
                start_pos = _html.IndexOf("<input", find_pos);
                if (!(start_pos > 0))
                    break;
                find_pos = _html.IndexOf(">", start_pos);
                if (!(find_pos > 0))
                    find_pos = _html.Length;
                string item_html = _html.Substring(start_pos, find_pos - start_pos);

                HtmlInput item_input = new HtmlInput(item_html);

                // Names compare ignoring case, so NAME="Email" matches "email"; a matching tag
                // without a value attribute returns null, just like no match.
                if (string.Compare(item_input.GetName(), itemName, true) == 0)
                    return item_input.GetValue();
            }

            return null;
        }

        public class HtmlForm : HtmlParser
        {
            /// <summary>
            /// Passes false so the fragment is not split into forms again.
            /// </summary>
            internal HtmlForm(string html) : base(html, false) { }
        }

        public class HtmlInput
        {
            private string _tagText;

            internal HtmlInput(string tagText)
            {
                _tagText = tagText;
            }

            public string GetName()
            {
                return GetFieldValue("name") ?? "";
            }

            public string GetValue()
            {
                return GetFieldValue("value");
            }

            private string GetFieldValue(string name)
            {
                int start_pos;

                // Needs a space before the attribute and uses its first occurrence, then the first
                // "=" after it; in <input type="text" name='q' value=abc the name reads q and the
                // value abc.
                start_pos = _tagText.IndexOf(" " + name);
                if (!(start_pos > 0)) return null;

                start_pos = _tagText.IndexOf("=", start_pos);
                if (!(start_pos > 0)) return null;

                int cur_pos = start_pos;

                string quote = "";
                StringBuilder sb = new StringBuilder();
                
                string cur_char = "";

                // cur_pos starts on the "=" and is advanced before each read, so the tag's last
                // character is the last one read.
                while (cur_pos < _tagText.Length - 1)
                {
                    cur_pos++;
                    // prev_char takes the character before cur_char, so a quote right after a
                    // backslash is kept as text: value="a\"b" gives a\"b.
                    string prev_char = cur_char;
                    cur_char = _tagText.Substring(cur_pos, 1);
                    // Spaces before the value are skipped, an unquoted value ends at the next
                    // space, and an unclosed quote yields the rest of the tag.
                    if (quote == "")
                    {
                        if (cur_char == "\"" || cur_char == "\'")
                            quote = cur_char;
                        else if (cur_char.Trim() != "")
                        {
                            quote = " ";
                            sb.Append(cur_char);
                        }
                    }
                    else
                    {
                        if (cur_char == quote && prev_char != "\\")
                        {
                            break;
                        }
                        
                        sb.Append(cur_char);
                    }
                }
                return sb.ToString();
            }
        }
    }
}
