/*
 * Holds one candidate grid, the words found in it and the text offset the grid was cut from, so
 * the best candidate can be kept and printed.
 */
using System;
using System.Collections.Generic;

namespace BibleCodeSearch
{
    class Result
    {
        char[,] matrix;
        int index;
        int numberOfWords;
        List<Word> foundWords = new List<Word>();

        public Result(char[,] matrix, List<Word> foundWords)
        {
            this.matrix = matrix;
            this.foundWords = foundWords;
            // The count is taken once here; replacing FoundWords later through its setter leaves
            // it unchanged.
            this.numberOfWords = foundWords.Count;
        }

        public int NumberOfWords { get => numberOfWords; set => numberOfWords = value; }
        public int Index { get => index; set => index = value; }
        public char[,] Matrix { get => matrix; set => matrix = value; }
        internal List<Word> FoundWords { get => foundWords; set => foundWords = value; }
    }
}
