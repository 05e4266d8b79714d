/*
 * Names the resource ids used for localized expression messages and gives a check that each one
 * resolves through ResourceStrings.
 */
using System;

namespace Core {
    /// <summary>
    /// Expression identifiers are used to localize messages.
    /// </summary>
    public class LocalizationKeys {
        /// <summary>
        /// Each value is a resource id passed to ResourceStrings.Get, so it must match an entry
        /// name in the resources bound to ResourceStrings.
        /// </summary>
        public const String ScalarArgumentKey = "Scalar_Argument";
        public const String ScalarFirstArgumentKey = "Scalar_First_Argument";
        public const String ScalarSecondArgumentKey = "Scalar_Second_Argument";
        public const String ScalarThirdArgumentKey = "Scalar_Third_Argument";
        public const String ScalarInitIntegKey = "Scalar_Init_Integ";
        public const String ScalarDiffIntegKey = "Scalar_Diff_Integ";
        public const String ScalarInitSmoothKey = "Scalar_Init_Smooth";
        public const String ScalarInputSmoothKey = "Scalar_Input_Smooth";
        public const String ScalarDelaySmoothKey = "Scalar_Delay_Smooth";
        public const String ScalarInitDelayKey = "Scalar_Init_Delay";
        public const String ScalarInputDelayKey = "Scalar_Input_Delay";
        public const String ScalarDelayDelayKey = "Scalar_Delay_Delay";
        public const String FunctionFirstArgumentKey = "Function_First_Argument";
        public const String FunctionArgumentKey = "Function_Argument";
        public const String FunctionOneArgumentOnlyKey = "Function_One_Argument_Only";
        public const String TableArgumentKey = "Table_Argument";

        /// <summary>
        /// Validates the localization resources.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">Thrown when a message identifier
        /// has no localization.</exception>
        public static void VerifyAllKeys() {
            // Keys are checked in this order and the check stops at the first missing one; a new
            // constant must also be added here or it is never checked.
            VerifyKey(ScalarArgumentKey);
            VerifyKey(ScalarFirstArgumentKey);
            VerifyKey(ScalarSecondArgumentKey);
            VerifyKey(ScalarThirdArgumentKey);
            VerifyKey(ScalarInitIntegKey);
            VerifyKey(ScalarDiffIntegKey);
            VerifyKey(ScalarInitSmoothKey);
            VerifyKey(ScalarInputSmoothKey);
            VerifyKey(ScalarDelaySmoothKey);
            VerifyKey(ScalarInitDelayKey);
            VerifyKey(ScalarInputDelayKey);
            VerifyKey(ScalarDelayDelayKey);
            VerifyKey(FunctionFirstArgumentKey);
            VerifyKey(FunctionArgumentKey);
            VerifyKey(FunctionOneArgumentOnlyKey);
            VerifyKey(TableArgumentKey);
        }

        private static void VerifyKey(String key) {
            // The one-argument Get is used because it returns GetString's result unchanged, null
            // for a missing id; the overloads that take arguments would throw
            // NullReferenceException before this message could be built.
            if (ResourceStrings.Get(key) == null) {
                throw new System.InvalidOperationException("Cannot find a localization for the " + key + " key");
            }
        }
    }
}
