/*
 * Static library of script functions for integer, float, boolean and Vector3 arithmetic and
 * comparison, plus Unity console logging. Each method is a single expression on its arguments and
 * is tagged with a menu-style category. All methods in the math regions carry IsGetter, while the
 * three log methods do not.
 */
using UnityEngine;

namespace Raltebex {
    public static class FractionStandardLibrary {

        #region Integer Math

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Add_Int(int x, int y)
        {
            // In the default unchecked context, addition, subtraction and multiplication wrap on
            // overflow, e.g. int.MaxValue + 1 gives int.MinValue.
            return x + y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Subtract_Int(int x, int y)
        {
            return x - y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Multiply_Int(int x, int y)
        {
            return x * y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Divide_Int(int x, int y)
        {
            // Integer division truncates toward zero, so 7 / 2 is 3 and -7 / 2 is -3. A y of 0
            // throws DivideByZeroException.
            return x / y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int And_Int(int x, int y)
        {
            // Bitwise AND, e.g. 6 & 3 is 2 (110 & 011 = 010).
            return x & y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Or_Int(int x, int y)
        {
            // Bitwise OR, e.g. 6 | 3 is 7 (110 | 011 = 111).
            return x | y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static int Xor_Int(int x, int y)
        {
            // Keeps the bits set in exactly one operand, e.g. 6 ^ 3 is 5 (110 ^ 011 = 101).
            return x ^ y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool Greater_Int(int x, int y)
        {
            return x > y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool Less_Int(int x, int y)
        {
            return x < y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool GreaterEqual_Int(int x, int y)
        {
            return x >= y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool LessEqual_Int(int x, int y)
        {
            return x <= y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool Equal_Int(int x, int y)
        {
            return x == y;
        }

        [FractionFunction(Category = "Math/Integer", IsGetter = true)]
        public static bool NotEqual_Int(int x, int y)
        {
            return x != y;
        }

        #endregion

        #region Floating Point Math

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static float Add_Float(float x, float y)
        {
            return x + y;
        }

        [FractionFunction(Category = "Math/Float",IsGetter = true)]
        public static float Subtract_Float(float x, float y)
        {
            return x - y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static float Multiply_Float(float x, float y)
        {
            return x * y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static float Divide_Float(float x, float y)
        {
            // Follows IEEE rules with no exception: 1 / 0 gives positive infinity and 0 / 0 gives
            // NaN.
            return x / y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool Greater_Float(float x, float y)
        {
            // Any ordering comparison with NaN returns false, and the same holds for the other
            // three float comparisons.
            return x > y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool Less_Float(float x, float y)
        {
            return x < y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool GreaterEqual_Float(float x, float y)
        {
            return x >= y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool LessEqual_Float(float x, float y)
        {
            return x <= y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool Equal_Float(float x, float y)
        {
            // This is an exact comparison, so results that differ only by rounding are unequal.
            // NaN is never equal to anything, itself included.
            return x == y;
        }

        [FractionFunction(Category = "Math/Float", IsGetter = true)]
        public static bool NotEqual_Float(float x, float y)
        {
            // Returns true for NaN against any value, itself included.
            return x != y;
        }

        #endregion

        #region Boolean

        [FractionFunction(Category = "Math/Boolean", IsGetter = true)]
        public static bool Not_Bool(bool x)
        {
            return !x;
        }

        [FractionFunction(Category = "Math/Boolean", IsGetter = true)]
        public static bool Equal_Bool(bool x, bool y)
        {
            return x == y;
        }

        [FractionFunction(Category = "Math/Boolean", IsGetter = true)]
        public static bool NotEqual_Bool(bool x, bool y)
        {
            return x != y;
        }

        [FractionFunction(Category = "Math/Boolean", IsGetter = true)]
        public static bool And_Bool(bool x, bool y)
        {
            // Same result as x && y. Both arguments are already evaluated when passed, so nothing
            // is skipped.
            return x ? y : false;
        }

        [FractionFunction(Category = "Math/Boolean", IsGetter = true)]
        public static bool Or_Bool(bool x, bool y)
        {
            // Same result as x || y, with the same note that both arguments are already evaluated.
            return x ? true : y;
        }

        #endregion

        #region Vector3 Math

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static Vector3 Add_Vector3(Vector3 a, Vector3 b)
        {
            return a + b;
        }

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static Vector3 Subtract_Vector3(Vector3 a, Vector3 b)
        {
            return a - b;
        }

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static Vector3 Multiply_Float_Vector3(float a, Vector3 b)
        {
            // The scalar comes first, e.g. 2 * (1, 2, 3) gives (2, 4, 6).
            return a * b;
        }

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static Vector3 Divide_Vector3_Float(Vector3 a, float b)
        {
            // Divides each component, e.g. (2, 4, 6) / 2 gives (1, 2, 3). A b of 0 yields
            // infinities or NaN per component.
            return a / b;
        }

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static bool Equal_Vector3(Vector3 x, Vector3 y)
        {
            // Unity's Vector3 equality tolerates tiny differences, unlike the exact test in
            // Equal_Float.
            return x == y;
        }

        [FractionFunction(Category = "Math/Vector3", IsGetter = true)]
        public static bool NotEqual_Vector3(Vector3 x, Vector3 y)
        {
            return x != y;
        }

        #endregion

        #region Debug

        [FractionFunction(Category = "Utilities/Log")]
        public static void LogError(string message)
        {
            // These three methods write to the Unity console, whereas LogFunctions.FeedbackLog
            // goes through Feedback.
            Debug.LogError(message);
        }

        [FractionFunction(Category = "Utilities/Log")]
        public static void LogWarning(string message)
        {
            Debug.LogWarning(message);
        }

        [FractionFunction(Category = "Utilities/Log")]
        public static void Log(string message)
        {
            Debug.Log(message);
        }

        #endregion
    }
}
