/*
 * Lists the survival methods and maps each one to localized text. The key is built from a fixed
 * prefix and the upper-cased member name, so Seafaring becomes SURVIVAL_METHODS.SEAFARING.
 */
using DalnoNor.Framework.Localization;
using UnityEngine;

public enum SurvivalMethods {
    None,
    WoodAndRockTools,
    FarmingTools,
    TrapTools,
    Seafaring,
    NetsAndRopes,
    LeatherTools,
    Clothing,
    FerroTools,
    AnimalFarming,
    ArableFarming,
    Drilling,
    BronzeWorking,
    Charcoal,
    Debris,
    RougeSprouts,
    Seed,
};

public static class SurvivalMethodsExtensions {
    public static string ToLocString (this SurvivalMethods survivalMethod) {
        return LocalizationManager.Get ().GetString ("SURVIVAL_METHODS." + survivalMethod.ToString ().ToUpperInvariant (), null);
    }
} 
