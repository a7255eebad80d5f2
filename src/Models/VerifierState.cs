using Newtonsoft.Json;

namespace Resto.Front.Api.DalneNex.Models;

/// <summary>
/// Модель для хранения данных о суммах выручек, внесений, выемок
/// </summary>
internal class VerifierState
{
    /// <summary>
    /// Суммарный счетчик выручки за смену
    /// </summary>
    public decimal? TotalIncomeSum { get; set; }

    /// <summary>
    /// Сериализуем состояние для сохранения
    /// </summary>
    /// <param name="verifierState"></param>
    /// <returns></returns>
    public static string SerializeState(VerifierState verifierState)
    {
        // A null state serializes to the JSON literal null, and DeserializeState turns that back
        // into null rather than an empty state.
        return JsonConvert.SerializeObject(verifierState);
    }

    /// <summary>
    /// Десериализуем состояние из строки
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static VerifierState DeserializeState(string data)
    {
        // Json.NET throws on a null string; a missing TotalIncomeSum key leaves the sum null, not
        // zero.
        return JsonConvert.DeserializeObject<VerifierState>(data);
    }
}
