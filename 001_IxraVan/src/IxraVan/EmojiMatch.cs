/*
 * Records one pattern match in text: where it starts, how many characters it spans, and which
 * pattern matched.
 */
namespace IxraVan
{
    public class EmojiMatch
    {
        public int index;
        public int length;
        public string patternName;

        public EmojiMatch(int index, int length, string patternName)
        {
            this.index = index;
            this.length = length;
            this.patternName = patternName;
        }
    }
}
