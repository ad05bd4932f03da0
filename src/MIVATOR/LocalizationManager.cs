/*
 * Reads the table lazily on first use and caches it in a static field that every instance and
 * static call shares. LookUpString scans every group for the first pack with the key, then picks
 * that pack's column from the language's enum value. GetActiveLanguage and SetActiveLanguage only
 * read and write the stored choice.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace MIVATOR
{
    /// <summary>
    /// The texts of the game in each language offered, shipped as Localization/Texts.tsv (a group, a key and one
    /// column per language, in the order of AvailableLanguages), grouped as text packs. The active language is kept
    /// in the PlayerPrefs across runs.
    /// </summary>
    public class LocalizationManager : UnitySingleton<LocalizationManager>
    {
        public enum AvailableLanguages
        {
            /// <summary>
            /// None is 0 and has no column of its own; it stands for the active language in
            /// lookups.
            /// </summary>
            None,
            English,
            Spanish
        }

        public List<AvailableLanguages> displayLanguages = new List<AvailableLanguages> { AvailableLanguages.English, AvailableLanguages.Spanish };

        [System.Serializable]
        public class TextPack
        {
            public string group;
            public string key;
            public List<string> texts = new List<string>();
        }

        [System.Serializable]
        public class TextPacksSubContainer
        {
            public string group;
            public List<TextPack> textPacks = new List<TextPack>();
        }

        [System.Serializable]
        public class TextPacksContainer
        {
            public List<TextPacksSubContainer> textGroups = new List<TextPacksSubContainer>();
        }

        static TextPacksContainer texts;

        public TextPacksContainer textPacksContainer
        {
            // Each instance returns the same static cache, so editing it changes lookups
            // everywhere.
            get { return packs(); }
        }

        /// <summary>
        /// The text of key in lang (None: the active language); the key itself where there is none.
        /// </summary>
        public static string LookUpString(string key, AvailableLanguages lang = AvailableLanguages.None, bool fallbackToEnglish = true)
        {
            if (lang == AvailableLanguages.None)
            {
                lang = GetActiveLanguage();
            }
            // A linear scan over all packs on each call; with duplicate keys, only the first one
            // found is used.
            TextPack pack = packs().textGroups.SelectMany(g => g.textPacks).FirstOrDefault(p => p.key == key);
            if (pack == null)
            {
                return key;
            }
            // The column is the enum value minus one: English (1) reads texts[0], Spanish (2)
            // reads texts[1]. A row with fewer language cells throws here.
            string text = pack.texts[(int)lang - 1];
            // An empty cell falls back to the English column; if that is also empty, the key is
            // returned.
            if (text.Length == 0 && fallbackToEnglish)
            {
                text = pack.texts[0];
            }
            return text.Length > 0 ? text : key;
        }

        public static AvailableLanguages GetActiveLanguage()
        {
            return (AvailableLanguages)PlayerPrefs.GetInt("ActiveLanguage", (int)AvailableLanguages.English);
        }

        public static void SetActiveLanguage(AvailableLanguages lang)
        {
            PlayerPrefs.SetInt("ActiveLanguage", (int)lang);
        }

        static TextPacksContainer packs()
        {
            if (texts != null)
            {
                return texts;
            }
            var container = new TextPacksContainer();
            using (var reader = new StreamReader(typeof(LocalizationManager).Assembly.GetManifestResourceStream("Localization.Texts.tsv")))
            {
                // The first line is the header row and is skipped.
                reader.ReadLine();
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    string[] columns = line.Split('\t');
                    // Rows of one group go into one sub-container, in first-seen order, even when
                    // they are not adjacent.
                    TextPacksSubContainer group = container.textGroups.FirstOrDefault(g => g.group == columns[0]);
                    if (group == null)
                    {
                        group = new TextPacksSubContainer { group = columns[0] };
                        container.textGroups.Add(group);
                    }
                    // Every cell after the group and key columns becomes a text, in column order.
                    group.textPacks.Add(new TextPack { group = columns[0], key = columns[1], texts = columns.Skip(2).ToList() });
                }
            }
            // Only this line sets the cache, so the file is read once per run.
            return texts = container;
        }
    }
}
