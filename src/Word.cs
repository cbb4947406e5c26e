/*
 * Tracks one search word across grids: its uppercase text, whether the current grid contains it,
 * and its "word row col rowStep colStep" location string.
 */
namespace BibleCodeSearch
{
    class Word
    {
        string oWord;
        string printableWord;
        bool isFound;
        public Word(string word)
        {
            oWord = word;
        }
        public void ResetAfterNewMatrix()
        {
            isFound = false;
        }

        public string PrintableWord { get => printableWord; set => printableWord = value; }
        public bool IsFound { get => isFound; set => isFound = value; }
        public string OWord { get => oWord; set => oWord = value; }
    }
}
