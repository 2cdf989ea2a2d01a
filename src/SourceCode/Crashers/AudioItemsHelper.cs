/*
 * Builds a picker list from the AudioItems enum: zeroElement always comes first, then every member
 * name that contains filter, compared case-insensitively.
 */
using System.Collections.Generic;

namespace Crashers
{
    public class AudioItemsHelper
    {
        //Get a list of audio items filtered by a sub-string
        public static string[] GetFilteredItemList(string filter, string zeroElement)
        {
            string[] itemArray = System.Enum.GetNames(typeof(AudioItems));
            List<string> resultItemList = new List<string>();
            resultItemList.Add(zeroElement);

            for (int i = 0; i < itemArray.Length; i++)
            {
                // An empty filter matches every name, since any string contains the empty string.
                if (itemArray[i].ToLower().Contains(filter.ToLower()))
                {
                    resultItemList.Add(itemArray[i]);
                }
            }

            string[] resultArray = resultItemList.ToArray();
            return resultArray;
        }
    }
}
