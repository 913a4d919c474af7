// Stand-in for the Office interop assemblies: the Office Core base interface that LanguageSettings extends.
namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj { }
}
