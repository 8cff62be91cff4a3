// Stand-in for WPFLocalizeExtension (not served by any registry here): maps the XAML namespace its
// callers declare (xmlns:lex="http://wpflocalizeextension.codeplex.com") to the stand-in's types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Extensions")]
[assembly: XmlnsDefinition("http://wpflocalizeextension.codeplex.com", "WPFLocalizeExtension.Engine")]
[assembly: XmlnsPrefix("http://wpflocalizeextension.codeplex.com", "lex")]
