// Stand-in for the host's Torrimex.Toolkit.LanguageTranslation: translation is the identity
// (the texts stay in English); numbers are formatted with the invariant culture.
using System.Globalization;

namespace Torrimex.Toolkit.LanguageTranslation
{
  public static class LT
  {
    public static NumberFormatInfo NumberFmt
    {
      get { return NumberFormatInfo.InvariantInfo; }
    }

    public static string Get(string text)
    {
      return text;
    }
  }
}
