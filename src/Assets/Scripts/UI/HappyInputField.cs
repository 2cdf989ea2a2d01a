/*
 * Input field that, unless validateInput is off, drops typed characters that are symbols,
 * unassigned or surrogates, or that appear in a fixed reject list. Start sets a URL keyboard type
 * and hooks the check into onValidateInput.
 */
using UnityEngine;
using System.Globalization;

namespace Happy.UI {
    public class HappyInputField : UnityEngine.UI.InputField, IHappyUIBase {
        [SerializeField] private bool validateInput = true;

        private char[] InValidChars = new char[] { '!', '"', '#', '¤', '%', '&', '/', '(', ')', '=', '?', '`', '´', '+', '-', '}', ']', '[', '{', '€', '$', '£', '@', '§', '½', '<', '>', '|', ';', ',', ':', '*', '^', '¨', '~', '\\', '÷', '×', '¥', '₩', '°', '•', '○', '●', '□', '■', '♤', '♡', '♢', '♧', '☆', '▪', '《', '》', '¡', '¿', '「', '」', '、', '？' };
        [SerializeField]private string _uniqueIdentifier;

        public string UniqueIdentifier {
            get {
                return _uniqueIdentifier;
            }

            set {
                _uniqueIdentifier = value;
            }
        }

        public void Start() {
            keyboardType = TouchScreenKeyboardType.URL;
            if (validateInput) {
                onValidateInput += delegate (string input, int charIndex, char addedChar) {
                    return ValidateCharacter (addedChar, charIndex, input);
                };
            }
        }

        private char ValidateCharacter (char charToValidate, int charIndex, string input) {

            UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory (charToValidate);

            // Each half of a surrogate pair is rejected, so characters beyond the Basic
            // Multilingual Plane, such as many emoji, cannot be entered.
            if (category == UnicodeCategory.Surrogate || category == UnicodeCategory.OtherSymbol || category == UnicodeCategory.OtherNotAssigned) {
                // InputField discards a character when the validator returns '\0', so '-' from the
                // list below is dropped while 'a' passes unchanged.
                return '\0';
            }

            for (int i = 0; i < InValidChars.Length; i++) {
                if (charToValidate == InValidChars [i]) {
                    charToValidate = '\0';
                    return charToValidate;
                }
            }

            return charToValidate;
        }
    }
}
