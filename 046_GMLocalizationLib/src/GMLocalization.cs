/*
 * Holds translations in memory, keyed by a normalized translation code, with one string slot per
 * language id, and falls back to caller-supplied English text when a translation is missing.
 * Strings come in one language at a time or five at a time. A CSV file can be read into the store
 * or written from it, and the reader and writer share a quoting scheme for fields that hold
 * commas. Every read and write of the dictionary goes through one lock object, and a single shared
 * instance is reached through Instance. English itself is never stored, because adds and lookups
 * accept only ids 1 to 5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace GMLocalizationLib
{
    public class GMLocalization
    {
        public const int ENGLISH_ID = 0;
        public const int PORTUGUESE_ID = 1;
        public const int SPANISH_ID = 2;
        public const int FRENCH_ID = 3;
        public const int ITAILAN_ID = 4;
        public const int GERMAN_ID = 5;

        /// <summary>
        /// FIRST_LANG_ID skips English, so the single-language add and the lookups reject id 0.
        /// TOTAL_LANG_IDs (6) sizes each array, leaving slot 0 unused, and the CSV rows have the
        /// same six columns with the code in place of English.
        /// </summary>
        public const int FIRST_LANG_ID = PORTUGUESE_ID;
        public const int LAST_LANG_ID = GERMAN_ID;
        public const int TOTAL_LANG_IDs = LAST_LANG_ID + 1;

        /// <summary>
        /// Created on first access to Instance; the private constructor makes that property the
        /// only way to get an instance.
        /// </summary>
        private static GMLocalization _instance = null;

        private object _accessLock;

        public static GMLocalization Instance 
        { 
            get 
            {
                if (_instance == null)
                {
                    _instance = new GMLocalization();
                }

                return _instance; 
            } 
        }

        private GMLocalization()
        {
            _accessLock = new object();
        }

        //key is the lower-case translation code, value is the
        //array of matching strings for diff lang ids 
        private Dictionary<String, string[]> _localizedString = new Dictionary<String, string[]>();

        /// <summary>
        /// Swaps in a new empty dictionary, dropping every translation, so lookups return the
        /// English text until strings are added again.
        /// </summary>
        public void ResetDictionary()
        {
            lock(_accessLock)
            {
                _localizedString = new Dictionary<string, string[]>();
            }
        }

        /// <summary>
        /// Sets one language slot of an entry and leaves its other slots as they were, creating a
        /// six-slot array for a new code. The code is trimmed and lower-cased, so " Hello " and
        /// "HELLO" share an entry. A call with id 0 or above 5, a blank code or blank text changes
        /// nothing.
        /// </summary>
        public void AddLocalizedString (int langId, string translationCode, string translationStr)
        {
            translationCode = (translationCode != null) ? translationCode.Trim().ToLower() : "";
            // The text is trimmed, so null, empty or blank text becomes an empty string and is
            // skipped.
            translationStr = (translationStr != null) ? translationStr.Trim() : "";

            if ((langId >= FIRST_LANG_ID) && (langId <= LAST_LANG_ID) &&
                (translationCode != "") && (translationStr != ""))
            {
                lock(_accessLock)
                {
                    string[] strArray = null;
                    if (_localizedString.TryGetValue(translationCode, out strArray))
                    {
                        // Updating the array in place is enough, because the dictionary already
                        // holds this reference.
                        strArray[langId] = translationStr;
                    }
                    else
                    {
                        strArray = new string[TOTAL_LANG_IDs];
                        strArray[langId] = translationStr;
                        _localizedString[translationCode] = strArray;
                    }
                }
            }
        }

        /// <summary>
        /// Null input comes back as null, and the five-language add stores it that way.
        /// </summary>
        private string FormatStr(string s)
        {
            if (s != null)
            {
                // Interior quotes become spaces and edge quotes are trimmed away.
                s = s.Replace('"', ' ');
                s = s.Trim();
            }

            return s;
        }

        /// <summary>
        /// Overwrites all five translated slots of an entry at once, as each CSV row does. Unlike
        /// the single-language add, it stores texts even when they are null or empty, and
        /// GetLocalizedString treats those as missing and returns the English text. The code also
        /// goes through FormatStr, so any quotes in it turn into spaces.
        /// </summary>
        public void AddLocalizedString(string translationCode, 
            string portuguese, string spanish, string french, string italian, string german)
        {

            translationCode = (translationCode != null) ? FormatStr(translationCode).ToLower() : "";
            portuguese = FormatStr(portuguese);
            spanish = FormatStr(spanish);
            french = FormatStr(french);
            italian = FormatStr(italian);
            german = FormatStr(german);

            if (translationCode != "")            
            {
                lock (_accessLock)
                {
                    string[] strArray = null;
                    if (_localizedString.TryGetValue(translationCode, out strArray))
                    {
                        strArray[PORTUGUESE_ID] = portuguese;
                        strArray[SPANISH_ID] = spanish;
                        strArray[FRENCH_ID] = french;
                        strArray[ITAILAN_ID] = italian;
                        strArray[GERMAN_ID] = german;
                    }
                    else
                    {
                        strArray = new string[TOTAL_LANG_IDs];
                        strArray[PORTUGUESE_ID] = portuguese;
                        strArray[SPANISH_ID] = spanish;
                        strArray[FRENCH_ID] = french;
                        strArray[ITAILAN_ID] = italian;
                        strArray[GERMAN_ID] = german;

                        _localizedString[translationCode] = strArray;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored text for the id, or englishStr when the id is outside 1 to 5, the
        /// code is blank, no entry exists or the slot is null or empty. Example: after
        /// AddLocalizedString(2, "Greet", "Hola"), GetLocalizedString(2, " greet ", "Hello") gives
        /// "Hola", and GetLocalizedString(3, "greet", "Hello") gives "Hello" because the French
        /// slot is null.
        /// </summary>
        public string GetLocalizedString(int langId, string translationCode, string englishStr)
        {
            string localizedStr = englishStr;

            translationCode = (translationCode != null) ? translationCode.Trim().ToLower() : "";

            if ((langId >= FIRST_LANG_ID) && (langId <= LAST_LANG_ID) &&
                (translationCode != ""))
            {
                lock(_accessLock)
                {
                    string[] strArray = null;
                    if (_localizedString.TryGetValue(translationCode, out strArray))
                    {
                        string tempStr = strArray[langId];
                        localizedStr = ((tempStr != null) && (tempStr != "")) ?
                            tempStr : englishStr;
                    }
                }
            }

            return localizedStr;
        }

        /// <summary>
        /// For callers that give no English text: the translation code stands in for it.
        /// </summary>
        public string GetLocalizedString(int langId, string translationCode)
        {
            return GetLocalizedString(langId, translationCode, translationCode);
        }

        /// <summary>
        /// Merges the file into the current entries without clearing them, so a code already
        /// present gets all five slots replaced. It returns true only when the path names an
        /// existing file, at least one row splits into six fields and no exception is raised. A
        /// header row with six fields is added as an entry like any other.
        /// </summary>
        public bool PopulateFromCSVFile(string csvFilePath)
        {
            bool popoulatedOkay = false;

            try
            {
                if ((csvFilePath != null) && File.Exists(csvFilePath))
                {
                    string[] linesInFile = File.ReadAllLines(csvFilePath);
                    string[] tokens;
                    foreach (string line in linesInFile)
                    {
                        tokens = SplitCSVLine(line);
                        // Only lines that split into exactly six fields are used. Others are
                        // skipped silently.
                        if (tokens.Length == TOTAL_LANG_IDs)
                        {
                            popoulatedOkay = true;
                            AddLocalizedString(tokens[0], tokens[1], tokens[2], tokens[3], tokens[4], tokens[5]);
                        }
                    }
                }
            }
            catch
            {
                popoulatedOkay = false;
            }

            return popoulatedOkay;
        }

        /// <summary>
        /// Splits a row at its commas, except those inside a field that starts with a double quote
        /// (as BuildCSVFile writes text holding a comma). The quotes stay in the fields; FormatStr
        /// removes them.
        /// </summary>
        private string[] SplitCSVLine(string line)
        {
            List<string> fields = new List<string>();
            int start = 0;
            bool inQuotes = false;
            // The quote check looks at the first character of the current field, so a quote inside
            // an unquoted field does not toggle the state. Example: "a,b",c splits into "a,b"
            // (quotes kept) and c. A doubled quote toggles twice and leaves the state unchanged.
            for (int i = 0; i < line.Length; i++)
            {
                if ((line[i] == '"') && (line[start] == '"'))
                {
                    inQuotes = !inQuotes;
                }
                else if ((line[i] == ',') && !inQuotes)
                {
                    fields.Add(line.Substring(start, i - start));
                    start = i + 1;
                }
            }
            // The last field is whatever follows the final comma, so an empty line yields one
            // empty field and a trailing comma yields an empty last field.
            fields.Add(line.Substring(start));

            return fields.ToArray();
        }

        /// <summary>
        /// A field holding a comma or a double quote is written in double quotes, its own quotes
        /// doubled, so that the reader keeps it as one field.
        /// </summary>
        private string QuoteCSVField(string s)
        {
            // Example: a,b is written as "a,b", and text without commas or quotes is written
            // unchanged.
            return ((s.IndexOf(',') >= 0) || (s.IndexOf('"') >= 0)) ?
                "\"" + s.Replace("\"", "\"\"") + "\"" : s;
        }

        private string InsureNotNull(string s)
        {
            // Also trims, so values are written without edge spaces.
            string tempStr = (s != null) ? s.Trim() : "";
            return tempStr;
        }

        /// <summary>
        /// Writes one row per entry, in dictionary order, holding the code and slots 1 to 5, with
        /// each line ending in a newline. Null slots become empty fields, and slot 0 is not
        /// written. The rows are built and the file written while the lock is held, so entries
        /// cannot change midway. A null path or a failed write returns false, and an empty store
        /// writes an empty file and returns true.
        /// </summary>
        public bool BuildCSVFile(string csvFilePath)
        {
            bool csvFileCreated = false;

             StringBuilder sbStrings = new StringBuilder();
             
             lock(_accessLock)
             {
                 string val0Str, val1Str, val2Str, val3Str, val4Str, val5Str;
                 foreach (KeyValuePair<string, string[]> keyPair in _localizedString)
                 {
                     val0Str = InsureNotNull(keyPair.Key);
                     string[] valArray = keyPair.Value;

                     // The add methods store only non-blank codes with six-slot arrays, so every
                     // entry they create passes this check.
                     if ((val0Str != "") && 
                         (valArray != null) &&
                         (valArray.Count() == TOTAL_LANG_IDs))
                     {
                         val1Str = InsureNotNull(valArray[1]);
                         val2Str = InsureNotNull(valArray[2]);
                         val3Str = InsureNotNull(valArray[3]);
                         val4Str = InsureNotNull(valArray[4]);
                         val5Str = InsureNotNull(valArray[5]);

                         string combinedStr =
                             String.Format("{0},{1},{2},{3},{4},{5}\n",
                                 QuoteCSVField(val0Str),
                                 QuoteCSVField(val1Str),
                                 QuoteCSVField(val2Str),
                                 QuoteCSVField(val3Str),
                                 QuoteCSVField(val4Str),
                                 QuoteCSVField(val5Str));

                         sbStrings.Append(combinedStr);
                     }
                     
                 }

                 if (csvFilePath != null)
                 {
                     try
                     {
                         File.WriteAllText(csvFilePath, sbStrings.ToString());
                         csvFileCreated = true;
                     }
                     catch
                     {
                         csvFileCreated = false;
                     }
                 }
             }

             return csvFileCreated;
        }
    }
}
