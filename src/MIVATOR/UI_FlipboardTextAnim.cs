using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MIVATOR
{
    /// <summary>
    /// Split-flap text display: each cell steps forward through rollThroughText, one character per
    /// step, until it matches the target character.
    /// </summary>
    public class UI_FlipboardTextAnim : MonoBehaviour
    {
        public TextMeshProUGUI textObject;
        public Button buttonObject;

        int characterCount = 0;

        string textTarget = "12345678901234";
        public Vector2 characterGrid = new Vector2(14, 1);

        string rollThroughText = " ABCDEFGHIJKLMNOPQRSTUVWXYZ_1234567890!?';:*-,.";

        float totalDuration = 1.5f; // seconds

        public void Awake()
        {
            // The grid is sized in Awake, so changes to characterGrid after Awake do not resize
            // characterCount.
            characterCount = (int)(characterGrid.x * characterGrid.y);
            // Starts the board as all dashes so the first animation has a full-length string to
            // roll from.
            textTarget = new string('-', characterCount);
			writeText(textTarget);
        }

        public void setText(string strVar)
        {
            // The target is laid out into fixed-width rows first, so word breaks line up with the
            // grid before rolling starts.
            strVar = formatString(strVar);

            textTarget = strVar;
            StartCoroutine(animateText());
        }

        // String could be a wide variety of lengths, so do our best to split it
		public string formatString(string strVar)
		{
            // Words are split on single spaces only, so two spaces in a row give an empty word,
            // which adds just one extra space.
            List<string> splitText = strVar.Split(' ').ToList<string>();

            List<string> newSplitText = new List<string>();
            newSplitText.Add(string.Empty);
            int lineIndex = 0;
            for(int i = 0; i < splitText.Count; i++)
            {
                // if the new word doesn't fit on the current line, we need to pad it, and then add a new line
                if(newSplitText[lineIndex].Length > 0 && newSplitText[lineIndex].Length + splitText[i].Length > characterGrid.x)
                {
                    // The line is padded with spaces to the full width, so the next word starts at
                    // the first cell of the next row.
                    newSplitText[lineIndex] = newSplitText[lineIndex].PadRight((int)characterGrid.x, ' ');
                    lineIndex++;
                    newSplitText.Add(string.Empty);
                }

                // if the word fits on the current line, add it to the current line
                if(newSplitText[lineIndex].Length + splitText[i].Length <= characterGrid.x)
                {
                    newSplitText[lineIndex] += splitText[i];
                }
                // if it doesn't line fit on the line, put part of it on THIS line, and the rest on the next line
                else
                {

                    // This branch is reached only when a single word is longer than the grid
                    // width. It is placed whole on a line of its own, so that line overruns the
                    // row width; a line that is still empty takes it as it is.
                    if (newSplitText[lineIndex].Length > 0)
                    {
                        // need to pad th current one out
                        newSplitText[lineIndex] = newSplitText[lineIndex].PadRight((int)characterGrid.x, '*');
                        lineIndex++;
                        newSplitText.Add(string.Empty);
                    }
                    newSplitText[lineIndex] += splitText[i];

                }


                // And add a space


                if(newSplitText[lineIndex].Length + 1 <= characterGrid.x)
                {
                    newSplitText[lineIndex] += " ";
                }
                else
                {
                    // No room is left for the trailing space, so the line is filled out and a
                    // fresh one started. Example: with width 14, a 14-character line gets padded
                    // to 14 and a new line begins.
                    newSplitText[lineIndex] = newSplitText[lineIndex].PadRight((int)characterGrid.x, '*');
                    lineIndex++;
                    newSplitText.Add(string.Empty);
                }
            }

            strVar = string.Join(string.Empty, newSplitText.ToArray());
            // Pads only up to the grid size. Longer text is kept, but the animation loop ignores
            // every cell past characterCount.
            strVar = strVar.PadRight((int)(characterGrid.x * characterGrid.y));

            return strVar;
        }

        IEnumerator animateText()
        {
            // read the current values from the text, without the row breaks that prepString adds
            string currentString = readText().Replace("\n", string.Empty);

            // pad both out
            textTarget = textTarget.PadRight(characterCount, ' ');
            currentString = currentString.PadRight(characterCount, ' ');

            List<char> currentStringSplit = new List<char>(currentString);
            List<char> targetStringSplit = new List<char>(textTarget);
            List<char> rollThroughSplit = new List<char>(rollThroughText);

            // Example: 1.5 s spread over the 47 roll characters gives about 0.032 s per step.
            float stepDuration = totalDuration / rollThroughSplit.Count; // seconds

            // The value depends on the current frame time. If a frame takes longer than
            // stepDuration, the cast gives zero.
            int stepFrames = (int)(stepDuration / Time.deltaTime);

            // This result is never read afterwards. The loop below always runs exactly
            // rollThroughText.Length steps.
            stepFrames = (int)Mathf.Max((float)rollThroughSplit.Count / (float)stepFrames, 1f);

            // A full cycle through every roll character means any cell reaches any character in
            // the set before the loop ends. Characters outside the set restart from index 0.
            for (int j = 0; j < rollThroughSplit.Count; j++)
            {
                for (int i = 0; i < characterCount; i++)
                {
                    char currentChar = ' ';

                    if (i < currentStringSplit.Count)
                    {
                        currentChar = char.ToUpper(currentStringSplit[i]);
                    }

                    // Cells are compared without regard to case, so once a cell matches it stops
                    // rolling and only takes the target's case.
                    if (currentStringSplit[i].ToString().ToUpper() == targetStringSplit[i].ToString().ToUpper())
                    {
                        if (char.IsLower(targetStringSplit[i]))
                        {
                            currentStringSplit[i] = char.ToLower(targetStringSplit[i]);
                        }
                        else
                        {
                            currentStringSplit[i] = char.ToUpper(targetStringSplit[i]);
                        }
                    }
                    else
                    {
                        // IndexOf returns -1 for characters not in the set, so such a cell moves
                        // to index 0, the space.
                        int indexToRead = (rollThroughSplit.IndexOf(currentChar) + 1);
                        if (indexToRead >= rollThroughSplit.Count)
                        {
                            indexToRead = 0;
                        }
                        if (char.IsLower(targetStringSplit[i]))
                        {
                            currentStringSplit[i] = char.ToLower(rollThroughSplit[indexToRead]);
                        }
                        else
                        {
                            currentStringSplit[i] = char.ToUpper(rollThroughSplit[indexToRead]);
                        }
                        // The display is rewritten once per changed cell, so a single step can set
                        // the text many times.
                        writeText(prepString(new string(currentStringSplit.ToArray())));
                    }
                }

                yield return new WaitForSeconds(stepDuration);
            }
        }

        public string prepString(string stringVar)
        {
            List<string> splitStrings = splitString(stringVar, (int)characterGrid.x);
            stringVar = string.Join("\n", splitStrings.ToArray());
            return stringVar;
        }

        public List<string> splitString(string s, int partLength)
        {
            var ret = new List<string>();
            // The last piece can be shorter than partLength when the length is not a multiple of
            // it.
            for (var start = 0; start < s.Length; start += partLength) 
            {
               ret.Add(s.Substring(start, Math.Min(partLength, s.Length - start)));
            }
            return ret;
        }

        public void writeText(string strVar)
        {
            textObject.text = strVar;
        }

        public string readText()
        {
            return textObject.text;
        }
    }
}
