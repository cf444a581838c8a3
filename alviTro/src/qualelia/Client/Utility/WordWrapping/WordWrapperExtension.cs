using System;
using System.Text;

namespace qualelia.Client.Utility.WordWrapping
{
	public static class WordWrapperExtension
	{
		static readonly char[] WordDelim = new char[] { ' ' };
		
		/// <summary>
		/// Wraps only at word boundaries, words longer than a line are kept whole. Note that stringFits must be a predicate that will see if the string is ok to be 
		/// added to its internal StringBuilder and therefore must check the width not the Width + 1
		/// </summary>
		/// <param name="text"></param>
		/// <param name="stringFits"></param>
		/// <returns> The wrapped string </returns>
		private static string WordWrapNoLinq(this string text, Predicate<string> stringFits)
		{
			// Returns the input unchanged when it fits, so any runs of spaces inside it survive;
			// they are only collapsed once wrapping starts.
			if (stringFits(text)) //Shortcut if text already fits
				return text;
		
			// Runs of spaces yield no empty words, so every line is built with exactly one space
			// between words.
			string[] words = text.Split(WordDelim, StringSplitOptions.RemoveEmptyEntries);
			StringBuilder sb = new StringBuilder(text.Length + words.Length); // more then enough space needed
			string line = string.Empty;
			foreach(string w in words)
			{
				//always wrap manually
				string wordConcat = line;
				if (!string.IsNullOrEmpty(wordConcat)) 
					wordConcat += " ";	//Add spaces not in front of first word
				wordConcat += w;

				if(stringFits(wordConcat)) //check if word fits into current line
					line = wordConcat; //word fits => add to line
				else
				{
					//word does not fit that means line is finished put it in the builder
					//and start a new line with current word that will maybe fit
					if (!string.IsNullOrEmpty(line))
						sb.AppendLine(line);
					// The new line starts with the word even if it alone is wider than the limit;
					// such a word is never split here.
					line = w;
				}
			}			
			
			// The last line has no trailing newline, so a result of N lines holds N-1 line breaks.
			return sb.Append(line).ToString();
		}	
		
		/// <summary>
		/// Extend strings with the word wrap function. This function only works if the used stringFitsSize delegate
		/// checks the width of the passed string and not the width + 1
		/// </summary>
		/// <param name="text"></param>
		/// <param name="stringFits"></param>
		/// <param name="overLengthWordOk">if true then words longer than a line are kept whole, else they are split</param>
		/// <returns></returns>
		public static string WordWrap(this string text, Predicate<string> stringFits, bool overLengthWordOk)
		{
			// The predicate is evaluated with the whole text before any splitting happens.
			if(stringFits(text)) //Shortcut if text already fits
				return text;
		
			if(overLengthWordOk)
				return WordWrapNoLinq(text, stringFits);
			else
			{
				string[] words = text.Split(WordDelim, StringSplitOptions.RemoveEmptyEntries);
				StringBuilder sb = new StringBuilder(text.Length + words.Length); // more then enough space needed
				string line = string.Empty;
				foreach(string w in words)
				{
					//always wrap manually
					string wordConcat = line;
					if (!string.IsNullOrEmpty(wordConcat)) 
						wordConcat += " ";	//Add spaces not in front of first word
					wordConcat += w;
					
					if(stringFits(wordConcat)) //check if word fits into current line
						line = wordConcat; //word fits => add to line
					else
					{
						if(!string.IsNullOrEmpty(line))
							//word does not fit that means line is finished put it in the builder
							//and start a new line with current word that will maybe fit
							sb.AppendLine(line);
						
						// A word that fits alone starts the next line; only words wider than a
						// full line go through the character split below.
						if(stringFits(w)) //Check if new word fits
							line = w;
						else
						{
							// Word does not fit
							string noFit = w; // This will be the rest that did not fit

							do
							{
								// Tries ever shorter prefixes from the longest down, so each
								// emitted chunk is the longest prefix that fits. For a
								// 10-character word and a limit of 4 characters, the chunks are 4,
								// 4 and then 2 left over.
								for(int i = noFit.Length-1; i > 0; --i)
								{
									string subWord = noFit.Substring(0, i);
									if(stringFits(subWord))
									{
										sb.AppendLine(subWord); //Add whats left
										noFit = noFit.Substring(i);	//Try the rest
										break;
									}
									else if(i == 1) // we reached 1 char and did not fit therefore add it anyhow to the result
										noFit = subWord;
								}
							}
							while(noFit.Length > 1 && !stringFits(noFit));//While not all is fed
							
							// The rest that fits becomes the open line, so the following words may
							// still join it.
							line = noFit;
						}
					}
				}			
				
				return sb.Append(line).ToString();
			}
		}
	}
}
