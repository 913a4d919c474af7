/*
 * Holds a named language's button texts, XML-serializable, and finds one by name ignoring case.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace FenteVik.Helper
{
    [Serializable()]
    public class Language
    {
        [XmlAttribute()]
        public string Name { get; set; }
        public List<TextDescription> ButtonTexts { get; set; }

        public Language()
        {
            ButtonTexts = new List<TextDescription>();
        }
        /// <summary>
        /// Leaves ButtonTexts null, unlike the parameterless constructor; GetButtonText checks for
        /// that.
        /// </summary>
        public Language(string name)
        {
            this.Name = name;
        }

        public TextDescription GetButtonText(string buttonTextName)
        {
            TextDescription ret = null;
            if (this.ButtonTexts != null)
            {
                // First match or null; an entry with a null Name throws.
                ret = this.ButtonTexts.Find(s => s.Name.Equals(buttonTextName, StringComparison.InvariantCultureIgnoreCase));
            }
            return ret;
        }
    }
}
