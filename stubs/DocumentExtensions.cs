// Stand-in: the iTextSharp.LGPLv2.Core port has no Document.AddLanguage, which the receipt in
// src/Pages/ordercard.xaml.cs calls. This extension supplies it and hands on to the port's own
// Document.AddHeader, recording the language in the PDF's metadata.
namespace iTextSharp.text
{
    public static class DocumentExtensions
    {
        public static bool AddLanguage(this Document document, string language)
        {
            return document.AddHeader("Language", language);
        }
    }
}
