/*
 * RawImage that adds only a serialized UniqueIdentifier, exposed through the IHappyUIBase
 * property, and otherwise behaves as the base RawImage.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Happy.UI
{
    public class HappyRawImage : RawImage
        , IHappyUIBase
    {
        
        [SerializeField] private string _uniqueIdentifier;

        public string UniqueIdentifier
        {
            get
            {
                return _uniqueIdentifier;
            }

            set
            {
                _uniqueIdentifier = value;
            }
        }
    }
}
