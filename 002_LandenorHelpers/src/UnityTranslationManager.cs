/*
 * Loads TranslationConfig data through the generic config manager and hands it to an owned
 * Translator, whose config is only set once Read has run.
 */
#region

using System.Xml.Serialization;
using Landenor.Helpers;

#endregion

namespace Landenor.Helpers
{
    public class UnityTranslationManager : UnityGenericConfigManager<Translator.TranslationConfig>
    {
        protected Translator _translator = new Translator(); 
        public Translator translator
        {
            get { return _translator;  }
        }

        public void Read()
        {
            base.Read();
            _translator.config = datas;
        }
    }
}
