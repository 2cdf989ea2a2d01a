/*
 * Wraps a System.Random and adds helpers on top of its integer output: floats, booleans, signs,
 * picking, shuffling, drawing with or without replacement, and random two-part names. Floats are
 * integers scaled down by m_digitPrecision, so Bool and Float share that granularity. Names are
 * joined from the static fragment lists. SetSeed swaps in a new seeded generator, and every later
 * call draws from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Happy.Utils;

namespace Happy.Random {
    public class RandomNumberGenerator : IRandomNumberGenerator{
        private System.Random m_random;

        public RandomNumberGenerator() {
            m_random = new System.Random(); 
        } 

        static readonly string[] sm_firstNamePrefixes		= { "Anne",     "Atom",     "Glücks",   "Gott",     "Gram",     "Groß",     "Inge",         "Irm",      "Klein",    "Mett",         "Schlumpf", "Schoko",       "Schnee",   "Solar",    "Wurst" };
        static readonly string[] sm_firstNameSuffixes		= { "bold",     "borg",     "era",      "frau",     "fred",     "fried",    "gang",         "gard",     "garst",    "gret",         "-Heinz",   "hold",         "horst",    "ina",      "inchen",   "ine",      "lotte",    "mann",     "marie",    "minza",    "sohn",         "stilzchen","wittchen"};
        static readonly string[] sm_firstNameAny			= { "bert",     "hans",     "hänsel",   "hilde",    "karl",     "peter",    "rumpel",       "wolf" };
        static readonly string[] sm_lastNamePrefixes		= { "Alt",      "Bären",    "Blubber",  "Braun",    "Dunkel",   "Erd",      "Frauen",       "Funken",   "Glücks",   "Groß",         "Hart",     "Heiß",         "Hinter",   "Hoch",     "Hunds",    "Klein", "Krumm",    "Kuschel",  "Manns",    "Schlangen","Schlängel",    "Schnell",  "Schweins", "Teufels",  "Trink",    "Über",     "Unter",    "Weibs",    "Weich",    "Woll" };
        static readonly string[] sm_lastNameAny             = { "baum",     "berg",     "bett",     "bier",     "brut",     "blut",     "dackel",       "dödel",    "feuer",    "fleisch",      "fuchs",    "fuß",          "gier",     "gold",     "hammer",   "hoden", "holz",     "huhn",     "jäger",    "kopf",     "list",         "lust",     "maul",     "mund",     "rauch",    "reich",    "rödel",    "schaf",    "stein",    "stolz",    "silber",   "stern",    "sturm",    "wasser",   "wald",     "wiesel",   "wild",     "wind",     "wort",     "wurf",     "wurst",    "wut",  "zorn" };
        static readonly string[] sm_lastNameSuffixes		= { "bär",      "blatt",    "brand",    "bratze",   "brust",    "brunst",   "fleischer",    "flink",    "fratze",   "frau",         "freude",   "freund",       "führer",   "funke",    "glück",    "haus", "hund",      "ikowski",  "kind",     "mann",     "meier",        "richter",  "riese",    "schenk",   "schlange", "schlingel",    "schrat",   "sucht",    "schwein",  "teufel",   "weib",     "zwerg"};

        /// <summary>
        /// Floats are quantized to steps of 1/10000, because Float divides an integer draw by this
        /// value.
        /// </summary>
        private int m_digitPrecision = 10000;

        public bool Bool(float chance) {
            // Example: chance 0.25 is true for draws 0.0000 to 0.2499, so about a quarter of the
            // time. Chance 0 is never true, and chance 1 is always true because Float(0,1) tops
            // out at 0.9999.
            return Float(0f, 1f) < chance;
        }

        public float Float(float min, float max) {
            // Example: Float(0,1) draws Int(0,10000) and divides by 10000, giving 0 to 0.9999; the
            // maximum is exclusive. Scaled bounds are truncated toward zero by the int cast.
            return (float) Int ((int)(min * m_digitPrecision), (int)(max * m_digitPrecision)) / (float) m_digitPrecision;
        }

        public int Int(int minInclusive, int maxExclusive){
            // System.Random.Next throws ArgumentOutOfRangeException when minInclusive exceeds
            // maxExclusive; equal bounds return minInclusive.
            return m_random.Next (minInclusive, maxExclusive);
        }

        public int Sign() {
            var value = (Bool(0.5f) == true)? -1 : 1;
            return value;
        }

        public T From<T>(IEnumerable<T> list) {
            // Count() and ElementAt enumerate the sequence, so a non-list input is walked more
            // than once.
            if (list.Count() == 0)
                throw new ArgumentException("Cannot return a random element from an empty list");
            
            var index = Int (0, list.Count ());
            return list.ElementAt (index);
        }

        public void Shuffle<T>(IList<T> list) {
            int n = list.Count;
            while(n > 1) {
                n--;
                // Fisher–Yates: slot n swaps with a random slot from 0 to n inclusive, so every
                // ordering is equally likely and the list is changed in place.
                int k = Int(0, n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Draws with replacement, so the result can repeat elements; a num of zero or less returns
        /// an empty list.
        /// </summary>
        public List<T> DrawMultiple<T>(List<T> list, int num) {
            var returnValue = new List<T>();
            for (int i=0; i<num; i++) {
                returnValue.Add(this.From(list));
            }
            return returnValue;
        }

        public List<T>DrawMultipleUnique<T>(List<T> list, int num) {
            // Drawing without replacement needs at least num elements; requesting exactly Count
            // returns a random ordering of the whole list.
            if (list.Count < num) {
                throw new System.InvalidOperationException("cannot draw more elements than contained in the list");
            }
            
            var returnValue = new List<T>();
            var copyList = new List<T>();
            foreach (T element in list) {
                copyList.Add(element);
            }
            for (int i=0; i<num; i++) {
                var element = this.From(copyList);
                returnValue.Add(element);
                // Remove deletes the first equal item, so equal values in the source can still
                // each be drawn once per occurrence.
                copyList.Remove(element);
            }
            return returnValue;
        }

        public void SetSeed(int newSeed) {
            m_random = new System.Random (newSeed);
        }

        /// <summary>
        /// The first part comes from prefixes plus the shared list, the second from suffixes plus
        /// the shared list. If both picks match ignoring case (for example, the same shared
        /// fragment twice), it redraws recursively until they differ.
        /// </summary>
        private string GenerateNameFromLists(List<string> prefixes, List<string> suffixes, List<string> any){
            string lastFirstnamePrefix  = this.From(prefixes.Concat(any));
			string lastFirstnameSuffix  = this.From(suffixes.Concat(any));
            if (lastFirstnamePrefix.ToLower () == lastFirstnameSuffix.ToLower ()) {
                return GenerateNameFromLists (prefixes, suffixes, any);
            } else {
                return StringUtils.Capitalize(lastFirstnamePrefix + lastFirstnameSuffix);
            }
        }

        public string Name() {
            string firstName = GenerateNameFromLists(sm_firstNamePrefixes.ToList(), sm_firstNameSuffixes.ToList(), sm_firstNameAny.ToList());
            string lastName = GenerateNameFromLists (sm_lastNamePrefixes.ToList (), sm_lastNameSuffixes.ToList (), sm_lastNameAny.ToList ());

            // One name in twenty joins first and last name with " von " instead of a space.
            if (Bool (0.05f)) {
                return firstName + " von " + lastName;
            }
            return firstName + " " + lastName;

        }

    }
}
