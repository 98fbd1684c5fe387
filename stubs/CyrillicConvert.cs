// Stand-in for the Cyrillic.Convert package (served by no registry): string.ToSerbianCyrilic(),
// Serbian Latin to Serbian Cyrillic, with lj, nj and dž as one letter each.
using System.Text;

namespace Cyrillic.Convert
{
    public static class SerbianConversion
    {
        private const string latin = "abcčćdđefghijklmnoprsštuvzž";
        private const string cyrillic = "абцчћдђефгхијклмнопрсштувзж";

        public static string ToSerbianCyrilic(this string text)
        {
            StringBuilder result = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                char lower = char.ToLowerInvariant(c);
                char next = i + 1 < text.Length ? char.ToLowerInvariant(text[i + 1]) : '\0';
                char letter;
                if (lower == 'l' && next == 'j') { letter = 'љ'; i++; }
                else if (lower == 'n' && next == 'j') { letter = 'њ'; i++; }
                else if (lower == 'd' && next == 'ž') { letter = 'џ'; i++; }
                else
                {
                    int index = latin.IndexOf(lower);
                    if (index < 0) { result.Append(c); continue; }
                    letter = cyrillic[index];
                }
                result.Append(char.IsUpper(c) ? char.ToUpperInvariant(letter) : letter);
            }
            return result.ToString();
        }
    }
}
