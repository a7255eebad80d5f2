namespace Resto.Front.Api.DalneNex.Service.Project.Validators;

/// <summary>
/// Валидатор лицензии
/// </summary>
internal static class LicenseValidator
{
    /// <summary>
    /// Проверяет лицензию на окончание trial периода
    /// </summary>
    /// <returns>true - trial период закончился, false - все в порядке</returns>
    internal static bool IsTrialVersionExpired()
    {
        // Always reports the licence as valid; the only other effect is a log line.
        PluginContext.Log.DebugInfo("Prod version. No check for trial");
        return false;
    }
}
