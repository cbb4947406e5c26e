/*
 * Runs the search program as its own process, feeding it a word list and text on standard input,
 * and checks what it prints. The output is a header line with start index, rows and columns, then
 * the grid rows, then the found-word count, then one line per word with its one-based row and
 * column and its row and column steps. Tests call Run first and pass its lines to FoundWords,
 * which re-reads each word from the grid, and to AssertGridFromText.
 */
using System;
using System.Diagnostics;
using System.Text;
using Xunit;

namespace BibleCodeSearch.Tests
{
    /// <summary>
    /// Starts the built program as a process: Main ends in Environment.Exit and keeps its state in
    /// static fields, so each run needs a process of its own.
    /// </summary>
    static class SearchProgram
    {
        static readonly Encoding windows1251;

        static SearchProgram()
        {
            // .NET Core has no built-in code page encodings such as windows-1251, so GetEncoding
            // would throw without this provider.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            windows1251 = Encoding.GetEncoding("windows-1251");
        }

        public static string[] Run(string input)
        {
            // Both pipes use windows-1251, so the Cyrillic test's letters travel as single bytes
            // in that code page.
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet", "BibleCodeSearch.dll")
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardInputEncoding = windows1251,
                StandardOutputEncoding = windows1251
            };
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(input);
                // Closing input gives the program end of file after the last line it reads.
                process.StandardInput.Close();
                // Output is read to the end before waiting, because waiting first could block once
                // the output pipe fills.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output.Split('\n', StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Checks that each printed word reads, upper-cased, from the printed grid at its printed
        /// one-based start and step, and returns the printed words.
        /// </summary>
        public static string[] FoundWords(string[] output)
        {
            int rows = int.Parse(output[0].Split(' ')[1]);
            // The count line follows the header and the grid lines, so three rows put it at index
            // 4.
            int count = int.Parse(output[rows + 1]);
            // Nothing may follow the word lines.
            Assert.Equal(rows + 2 + count, output.Length);
            string[] words = new string[count];
            for (int i = 0; i < count; i++)
            {
                string[] found = output[rows + 2 + i].Split(' ');
                int row = int.Parse(found[1]) - 1;
                int col = int.Parse(found[2]) - 1;
                int rowStep = int.Parse(found[3]);
                int colStep = int.Parse(found[4]);
                StringBuilder read = new StringBuilder();
                for (int k = 0; k < found[0].Length; k++)
                {
                    // Grid rows start at output index 1. For example, "dog 1 5 1 -1" reads row 0
                    // col 4, row 1 col 3 and row 2 col 2, giving D, O, G.
                    read.Append(output[1 + row + k * rowStep][col + k * colStep]);
                }
                Assert.Equal(found[0].ToUpper(), read.ToString());
                words[i] = found[0];
            }
            return words;
        }

        /// <summary>
        /// Checks that the printed grid holds the given letters row by row from the printed index;
        /// cells past the end of the text hold '\0'.
        /// </summary>
        public static void AssertGridFromText(string[] output, string letters)
        {
            string[] header = output[0].Split(' ');
            int index = int.Parse(header[0]);
            int rows = int.Parse(header[1]);
            int cols = int.Parse(header[2]);
            // Padding with '\0' lets the last rows be compared when the grid has more cells than
            // the text has letters from the index on.
            letters = letters.PadRight(index + rows * cols, '\0');
            for (int row = 0; row < rows; row++)
            {
                Assert.Equal(letters.Substring(index + row * cols, cols), output[1 + row]);
            }
        }
    }

    public class TextTests
    {
        [Fact]
        public void FindsLowerCaseWordsForwardsAndBackwardsAmongSpacesDigitsPunctuationAndMixedCase()
        {
            string[] output = SearchProgram.Run("3\nabc\nfox\ngod\n2\nThe quick brown fox, 42 jumps over\nthe lazy DOG abc!\n");

            Assert.Equal(new[] { "abc", "fox", "god" }, SearchProgram.FoundWords(output));
            // The program upper-cases letters and drops spaces, digits and punctuation. "god" is
            // found by reading DOG backwards.
            SearchProgram.AssertGridFromText(output, "THEQUICKBROWNFOXJUMPSOVERTHELAZYDOGABC");
        }

        [Fact]
        public void FindsCyrillicWordsInWindows1251()
        {
            string[] output = SearchProgram.Run("2\nмир\nдом\n1\nЗдесь мир и дом, где живут люди.\n");

            Assert.Equal(new[] { "мир", "дом" }, SearchProgram.FoundWords(output));
        }
    }

    public class GridTests
    {
        [Fact]
        public void FindsWordsBackwardsAndOnDownLeftDiagonal()
        {
            string[] output = SearchProgram.Run("2\ncat\ndog\n1\nTACXDXXXOXXXGXXXXXXXXXXXX\n");

            // "cat 1 3 0 -1" reads leftwards along the top row from column 3.
            Assert.Equal(new[] { "0 3 5", "TACXD", "XXXOX", "XXGXX", "2", "cat 1 3 0 -1", "dog 1 5 1 -1" }, output);
        }

        [Fact]
        public void FindsWordsAcrossInTextOfAtLeast2500Letters()
        {
            // 1234 + 6 + 1760 gives 3000 letters, with CATDOG starting at offset 1234.
            string text = new string('X', 1234) + "CATDOG" + new string('X', 1760);

            string[] output = SearchProgram.Run("2\ncat\ndog\n1\n" + text + "\n");

            Assert.Equal(new[] { "cat", "dog" }, SearchProgram.FoundWords(output));
            // A step of 0 rows and 1 column means each word reads straight across a single row.
            Assert.EndsWith(" 0 1", output[output.Length - 2]);
            Assert.EndsWith(" 0 1", output[output.Length - 1]);
            SearchProgram.AssertGridFromText(output, text);
        }
    }
}
