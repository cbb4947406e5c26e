/*
 * Reads a word list and a text, keeps only the text's letters, and searches rectangular grids cut
 * from that letter stream for the words. It looks along straight lines with evenly spaced steps,
 * in both directions. One worker thread per core takes the next grid shape and start offset from a
 * cursor shared under a lock. Each worker builds and searches its grid outside the lock, then
 * offers its result back. The main thread sleeps until a fixed time budget is nearly spent, prints
 * the grid with the most words found, and exits the process. Workers may still be running when it
 * exits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace BibleCodeSearch
{
    class SearchLogic
    {
        /// <summary>
        /// Guards the shared cursor (row, col, index, phase flags) and bResult; every read or
        /// change of them in the workers happens inside this lock.
        /// </summary>
        static readonly object locker = new object();
        static int numberOfCPUCores;
        static StringBuilder preparedText;
        static string[] preparedWords;
        static byte minWordLength;

        /// <summary>
        /// Starts as an empty 0x0 grid with no words, so any grid with at least one word replaces
        /// it; if none does, the header printed is "0 0 0" followed by a count of 0.
        /// </summary>
        static Result bResult = new Result(new char[0,0], new List<Word>());
        /// <summary>
        /// Shared cursor: the grid currently handed out is row by col letters, cut starting at
        /// letter offset index of the prepared text.
        /// </summary>
        static byte row;
        static byte col;
        static byte minRow;
        static byte minCol;
        static byte maxRow;
        static byte maxCol;
        static int index;
        static int length;
        /// <summary>
        /// Side of the largest square that fits the text; small texts search squares up to this
        /// size first.
        /// </summary>
        static byte rowColDone;
        /// <summary>
        /// Cleared once the cursor has walked every shape up to maxRow by maxCol, which stops each
        /// worker's loop.
        /// </summary>
        static bool haveTimeOrMatrix = true;
        /// <summary>
        /// Step bounds for the diagonal walks; both directions start at step 0, and down-left steps
        /// must stay below maxStep.
        /// </summary>
        static byte minStep = 0;
        static byte maxStep = 49;
        /// <summary>
        /// Only the small-text walk uses this flag to switch from the square sizes to the remaining
        /// shapes.
        /// </summary>
        static bool isPhaseOne = true;

        static void Main(string[] args)
        {
            Stopwatch timerForSpeed = new Stopwatch();
            timerForSpeed.Start();

            numberOfCPUCores = Environment.ProcessorCount;
            preparedText = new StringBuilder(20005000);

            ReadAndPrepareInput();

            minRow = 1;
            minCol = 1;
            row = minRow;
            col = minCol;
            // Example: 1000 letters gives sqrt 31.6, truncated to 31.
            rowColDone = (byte)Math.Sqrt(preparedText.Length);

            maxRow = 50;
            maxCol = 50;
            index = 0;
            length = preparedText.Length;

            timerForSpeed.Stop();
            // The time spent reading input is passed on so the total run, not just the search,
            // fits the budget.
            SearchAllMatrix((int)timerForSpeed.Elapsed.TotalMilliseconds);

        }
        static void ReadAndPrepareInput()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Console.InputEncoding = Encoding.GetEncoding("windows-1251");
            // Input format: a word count, that many words one per line, a line count, then that
            // many text lines, which are joined without separators.
            int numberOfWords = int.Parse(Console.ReadLine());
            string[] readWords = new string[numberOfWords];
            for (int i = 0; i < numberOfWords; i++)
            {
                readWords[i] = Console.ReadLine();
            }
            int numberOfHalfRow = int.Parse(Console.ReadLine());
            StringBuilder readText = new StringBuilder(20000000);
            for (int i = 0; i < numberOfHalfRow; i++)
            {
                readText.Append(Console.ReadLine());
            }

            preparedWords = new string[numberOfWords];
            // Tracks the shortest word, starting from 35 as the upper bound.
            int minWord = 35;
            for (int i = 0; i < numberOfWords; i++)
            {
                preparedWords[i] = readWords[i].ToUpper();

                if(preparedWords[i].Length < minWord)
                {
                    minWord = preparedWords[i].Length;
                }
            }
            minWordLength = (byte) minWord;
            // Kept at least 2 because FindRows divides by minWordLength - 1.
            if (minWordLength <= 1)
            {
                minWordLength = 2;
            }

            // Everything that is not a letter is dropped, so grid offsets count letters only.
            for (int i = 0; i < readText.Length; i++)
            {
                if (char.IsLetter(readText[i]))
                {
                    preparedText.Append(readText[i].ToString().ToUpper());
                }
            }
        }
        static void PrintMatrix()
        {
            Console.OutputEncoding = Encoding.GetEncoding("windows-1251");
            StringBuilder printRow = new StringBuilder(10000);
            char[,] finishMatrix = bResult.Matrix;


            // Header: start offset into the letter stream, then row and column counts.
            printRow.Append(bResult.Index + " " + finishMatrix.GetLength(0) + " " + finishMatrix.GetLength(1));
            printRow.Append(Environment.NewLine);

            for (int rowIndex = 0; rowIndex < finishMatrix.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < finishMatrix.GetLength(1); colIndex++)
                {
                    printRow.Append(finishMatrix[rowIndex, colIndex]);
                }
                printRow.Append(Environment.NewLine);
            }

            printRow.Append(bResult.FoundWords.Count);
            printRow.Append(Environment.NewLine);

            // Each stored location "WORD row col rowStep colStep" is reprinted with 1-based row
            // and column; the whole line is lowercased.
            foreach (var item in bResult.FoundWords)
            {
                StringBuilder sb = new StringBuilder();
                string[] args = item.PrintableWord.Split();
                int indexRow = int.Parse(args[1]);
                int indexCol = int.Parse(args[2]);
                

                sb.Append(args[0]);
                sb.Append(" ");
                sb.Append(indexRow + 1);
                sb.Append(" ");
                sb.Append(indexCol + 1);
                sb.Append(" ");
                sb.Append(args[3]);
                sb.Append(" ");
                sb.Append(args[4]);

                printRow.Append(sb.ToString().ToLower());
                printRow.Append(Environment.NewLine);
            }

            Console.WriteLine(printRow.ToString());
        }
        static void SearchAllMatrix(int timeElapsed)
        {
            Stopwatch timerForThreds = new Stopwatch();
            timerForThreds.Start();
            // Threads are started without being kept or joined; Environment.Exit below is what
            // ends them.
            for (int threadIndex = 0; threadIndex < numberOfCPUCores; threadIndex++)
            {
                Thread t = new Thread(ThreadJob);
                t.Start();
            }
            timerForThreds.Stop();
            // Example: if reading took 1200 ms and starting threads 5 ms, the main thread sleeps
            // 18295 ms; Math.Max keeps a late start from passing a negative delay.
            Thread.Sleep(Math.Max(0, 19500 - timeElapsed - (int)timerForThreds.Elapsed.TotalMilliseconds));
            // Workers are still running; the lock keeps them from replacing the best result while
            // its index, grid and words are printed.
            lock (locker)
            {
                PrintMatrix();
            }
            Environment.Exit(0);
            haveTimeOrMatrix = false;
        }
        static void ThreadJob()
        {
            // Each thread owns its own Word objects, because IsFound and PrintableWord are
            // rewritten for every grid it searches.
            List<Word> wordArrForCurrentThread = new List<Word>();
            for (int i = 0; i < preparedWords.Length; i++)
            {
                wordArrForCurrentThread.Add(new Word(preparedWords[i]));
            }
            while (haveTimeOrMatrix)
            {
                byte currentRow;
                byte currentCol;
                int currentIndex;

                // The cursor advances before it is read, so each pass through this block hands out
                // a distinct (row, col, index).
                lock (locker)
                {
                    // SMALL TEXT
                    if (length < 2500)
                    {
                        if (isPhaseOne)
                        {
                            // Phase one: for each shape in the square up to rowColDone, slide the
                            // start offset while the window still fits the text. Shapes whose area
                            // is below the shortest word get no offsets beyond 0. Then move to the
                            // next column, then to the next row.
                            if (length - index - (row * col) > 0 && row * col >= minWordLength)
                            {
                                index++;
                            }
                            else if (col < rowColDone)
                            {
                                col++;
                                index = 0;
                            }
                            else if (row < rowColDone)
                            {
                                col = minCol;
                                index = 0;
                                row++;
                            }
                            else
                            {
                                // Square done: continue with the columns past the square,
                                // beginning again at row 1.
                                isPhaseOne = false;
                                index = 0;
                                col++;
                                row = minRow;
                            }
                        }
                        else
                        {
                            // Phase two covers the shapes outside the square up to maxRow by
                            // maxCol.
                            if (length - index - (row * col) > 0)
                            {
                                index++;
                            }
                            else if (col < maxCol)
                            {
                                col++;
                                index = 0;
                            }
                            else if (row < maxRow)
                            {
                                // Rows inside the square restart at column rowColDone, and rows
                                // beyond it restart at column 1. Example: with rowColDone 10, row
                                // 1 goes on from column 11, rows 2 to 10 start at column 10, and
                                // row 11 onward starts at column 1.
                                if (row < rowColDone)
                                {
                                    col = rowColDone;
                                    index = 0;
                                    row++;
                                }
                                else
                                {
                                    col = minCol;
                                    index = 0;
                                    row++;
                                }
                            }
                            else
                            {
                                haveTimeOrMatrix = false;
                            }
                        }
                    }
                    // MID TO MAX TEXT
                    else
                    {
                        // Larger texts walk every shape from 1x1 to 50x50, row by row. For each
                        // shape the start offset slides while index + row*col stays below the text
                        // length.
                        if (length - index - (row * col) > 0)
                        {
                            index++;
                        }
                        else if (col < maxCol)
                        {
                            col++;
                            index = 0;
                        }
                        else if (row < maxRow)
                        {
                            col = minCol;
                            index = 0;
                            row++;
                        }
                        else
                        {
                            haveTimeOrMatrix = false;
                        }
                    }
                    // Snapshot taken under the lock so the grid below is built from one consistent
                    // cursor position.
                    currentRow = row;
                    currentCol = col;
                    currentIndex = index;
                }

                char[,] matrix = FillMatrix(currentIndex, currentRow, currentCol);

                foreach (Word item in wordArrForCurrentThread)
                {
                    // Clears the found marks left by the previous grid; PrintableWord is simply
                    // overwritten when a word is found again.
                    item.ResetAfterNewMatrix();
                }

                Result rFromThisMatrix = SearchMatrix(matrix, ref wordArrForCurrentThread);

                rFromThisMatrix.Index = currentIndex;
                lock (locker)
                {
                    // Only a strictly higher count replaces the best, so between equal counts the
                    // result that arrived first stays.
                    if (rFromThisMatrix.NumberOfWords > bResult.NumberOfWords)
                    {
                        bResult = rFromThisMatrix;
                    }
                }
            }
        }
        /// <summary>
        /// Copies row*col letters in row-major order starting at matrixIndex. If the text ends
        /// first, the remaining cells keep the default '\0'. This happens for phase-two shapes
        /// larger than the text, which are still handed out once at offset 0.
        /// </summary>
        static char[,] FillMatrix(int matrixIndex,byte matrixRow,byte matrixCol)
        {
            char[,] matrix = new char[matrixRow,matrixCol];
            bool outText = false;
            for (int rowIndex = 0; rowIndex < matrixRow; rowIndex++)
            {
                for (int colIndex = 0; colIndex < matrixCol; colIndex++)
                {
                    if (matrixIndex < length)
                    {
                        matrix[rowIndex, colIndex] = preparedText[matrixIndex] ;
                        matrixIndex++;
                    }
                    else
                    {
                        outText = true;
                        break;
                    }
                }
                if (outText) break;
            }

            return matrix;
        }
        /// <summary>
        /// Runs the line search, then copies each found word into a fresh Word. The returned result
        /// then stays unchanged when the thread resets its own words for the next grid.
        /// </summary>
        static Result SearchMatrix(char[,] matrix, ref List<Word> allWords)
        {
            List<Word> foundWords = new List<Word>();

            FindRows(matrix, ref allWords);

            foreach (Word item in allWords)
            {
                if (item.IsFound)
                {
                    Word w = new Word(item.OWord);
                    w.PrintableWord = item.PrintableWord;

                    foundWords.Add(w);
                }
            }

            return new Result(matrix, foundWords);
        }
        /// <summary>
        /// From every cell, builds each straight line going down, right, down-right and down-left
        /// with a constant step. It hands each line to CheckThisLine, which also checks the
        /// reversed line, so up and left are covered too.
        /// </summary>
        static void FindRows(char[,] matrix, ref List<Word> allWords)
        {
            StringBuilder stringBuilder = new StringBuilder();
            byte rowIndex = 0;
            byte colIndex = 0;
            byte[,] indexer = new byte[2, 50];
            for (byte i = 0; i < matrix.GetLength(0); i++)
            {
                for (byte j = 0; j < matrix.GetLength(1); j++)
                {

                    // DOWN AND RIGHT
                    for (byte rowMovement = minStep; rowMovement <= (matrix.GetLength(0) - i - 1) / (minWordLength - 1); rowMovement++)
                    {
                        for (byte colMovement = minStep; colMovement <= (matrix.GetLength(1) - j - 1) / (minWordLength - 1); colMovement++)
                        {
                            // A zero step in both directions would never leave the cell.
                            if (!(colMovement == 0) || !(rowMovement == 0))
                            {
                                rowIndex = i;
                                colIndex = j;

                                while (rowIndex < matrix.GetLength(0) & colIndex < matrix.GetLength(1))
                                {
                                    stringBuilder.Append(matrix[rowIndex, colIndex]);
                                    // indexer records the grid position of each letter in the
                                    // line, so a hit offset in the string maps back to its cell.
                                    // Its 50 slots match the largest side of 50.
                                    indexer[0, stringBuilder.Length - 1] = rowIndex;
                                    indexer[1, stringBuilder.Length - 1] = colIndex;
                                    rowIndex += rowMovement;
                                    colIndex += colMovement;
                                    // The byte indices wrap past 255 instead of going negative;
                                    // these checks catch a wrapped value.
                                    if (rowIndex - rowMovement < 0) break;
                                    if (colIndex - colMovement < 0) break;

                                }

                                CheckThisLine(stringBuilder, indexer, ref allWords);
                                stringBuilder.Clear();
                            }
                        }
                    }

                    // DOWN AND LEFT
                    for (byte rowMovement = minStep; rowMovement <= (matrix.GetLength(0) - i - 1) / (minWordLength-1); rowMovement++)
                    {
                        // Both steps must be nonzero here, because pure vertical and horizontal
                        // lines were already built above. The column cap keeps j -
                        // c*(minWordLength-1) at or above 0.
                        for (byte colMovement = minStep; colMovement <= j / (minWordLength-1); colMovement++)
                        {
                            if (colMovement!= 0 && rowMovement != 0 && colMovement<maxStep && rowMovement < maxStep)
                            {
                                rowIndex = i;
                                colIndex = j;

                                // A byte column never drops below 0. Stepping left past 0 wraps it
                                // far above the column count, which ends this loop.
                                while (rowIndex < matrix.GetLength(0) & (colIndex >= 0 && colIndex < matrix.GetLength(1)))
                                {
                                    stringBuilder.Append(matrix[rowIndex, colIndex]);
                                    indexer[0, stringBuilder.Length - 1] = rowIndex;
                                    indexer[1, stringBuilder.Length - 1] = colIndex;
                                    rowIndex += rowMovement;
                                    colIndex -= colMovement;
                                    if (rowIndex - rowMovement < 0) break;
                                    if (colIndex + colMovement > matrix.GetLength(1) - 1) break;
                                }

                                CheckThisLine(stringBuilder, indexer, ref allWords);
                                stringBuilder.Clear();
                            }

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Searches the line and its reverse for each word not yet found in this grid, with ordinal
        /// comparison. The first line containing a word fixes its location: start cell plus row and
        /// column step. The step is the position difference between the first and second letters of
        /// the hit.
        /// </summary>
        static void CheckThisLine(StringBuilder sb, byte[,] indexer, ref List<Word> allWords)
        {
            int indexOfFoundWord;
            string lineFromMatrix = sb.ToString();
            string reverseLineFromMatrix = ReverseUsingCharArrayInline(lineFromMatrix);
            foreach (Word item in allWords)
            {
                if (!item.IsFound)
                {
                    indexOfFoundWord = lineFromMatrix.IndexOf(item.OWord,0, StringComparison.Ordinal);
                    if (indexOfFoundWord !=-1)
                    {
                        item.IsFound = true;

                        StringBuilder found = new StringBuilder(40);
                        found.Append(item.OWord);
                        found.Append(" ");
                        found.Append(indexer[0, indexOfFoundWord].ToString());
                        found.Append(" ");
                        found.Append(indexer[1, indexOfFoundWord].ToString());
                        found.Append(" ");
                        found.Append(indexer[0, indexOfFoundWord + 1] - indexer[0, indexOfFoundWord]);
                        found.Append(" ");
                        found.Append(indexer[1, indexOfFoundWord + 1] - indexer[1, indexOfFoundWord]);
                        item.PrintableWord = found.ToString();
                    }
                    else
                    {
                        // A hit in the reversed line means the word reads backwards, toward
                        // earlier cells.
                        indexOfFoundWord = reverseLineFromMatrix.IndexOf(item.OWord, 0, StringComparison.Ordinal);
                        if (indexOfFoundWord != -1)
                        {
                            item.IsFound = true;

                            StringBuilder revFound = new StringBuilder(40);
                            int lineLength = reverseLineFromMatrix.Length;
                            revFound.Append(item.OWord);
                            revFound.Append(" ");
                            // Reversed offset p maps to forward position length - p - 1. Example:
                            // line "ABCDE", reversed "EDCBA", word "DC" at p = 1 starts at forward
                            // position 3 (D). Its next letter is at 2, so the steps come out
                            // negative.
                            revFound.Append(indexer[0, lineLength-indexOfFoundWord - 1].ToString());
                            revFound.Append(" ");
                            revFound.Append(indexer[1, lineLength - indexOfFoundWord - 1].ToString());
                            revFound.Append(" ");
                            revFound.Append(indexer[0, lineLength - indexOfFoundWord - 2] - indexer[0, lineLength - indexOfFoundWord - 1]);
                            revFound.Append(" ");
                            revFound.Append(indexer[1, lineLength - indexOfFoundWord - 2] - indexer[1, lineLength - indexOfFoundWord - 1]);
                            item.PrintableWord = revFound.ToString();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills from both ends toward the middle; for odd lengths the middle character is written
        /// twice with the same value.
        /// </summary>
        static string ReverseUsingCharArrayInline(string input)
        {
            char[] chars = new char[input.Length];

            for (int i = 0, j = chars.Length - 1; i <= j; i++, j--)
            {
                chars[i] = input[j];
                chars[j] = input[i];
            }

            return new string(chars);
        }
    }
}
