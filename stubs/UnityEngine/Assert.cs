// Stand-in for the Unity engine: UnityEngine.Assertions.Assert (a failed check logs an error, as Unity does by default).
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        private static void Fail(string parMessage, string parUserMessage)
        {
            Debug.LogError("Assertion failed. " + parMessage + (parUserMessage != null ? "\n" + parUserMessage : ""));
        }

        public static void IsTrue(bool parCondition, string parMessage = null)
        {
            if (!parCondition)
            {
                Fail("Value was False", parMessage);
            }
        }
        public static void IsFalse(bool parCondition, string parMessage = null)
        {
            if (parCondition)
            {
                Fail("Value was True", parMessage);
            }
        }
        public static void IsNull(object parValue, string parMessage = null)
        {
            if (parValue is Object ? (Object)parValue : parValue != null)
            {
                Fail("Value was not Null", parMessage);
            }
        }
        public static void IsNotNull(object parValue, string parMessage = null)
        {
            if (parValue is Object ? !(Object)parValue : parValue == null)
            {
                Fail("Value was Null", parMessage);
            }
        }
        public static void AreEqual<T>(T parExpected, T parActual, string parMessage = null)
        {
            if (!EqualityComparer<T>.Default.Equals(parExpected, parActual))
            {
                Fail("Values are not equal. Expected: " + parExpected + " == " + parActual, parMessage);
            }
        }
        public static void AreNotEqual<T>(T parExpected, T parActual, string parMessage = null)
        {
            if (EqualityComparer<T>.Default.Equals(parExpected, parActual))
            {
                Fail("Values are equal. Expected: " + parExpected + " != " + parActual, parMessage);
            }
        }
    }
}
