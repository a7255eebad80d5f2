/*
 * A tax rate that is both read from the rate list JSON (VatRateResponse.Items) and stored, with
 * Key as its primary key and a foreign key to VatRateEntity. Value equality uses only Id,
 * CashRegisterId, Code and RatePercent. Key, Description, TaxFree, IsActive, UpdatedAt and the
 * entity link are ignored, so two stored rows with different keys but the same four values compare
 * equal.
 */
using System;
using Newtonsoft.Json;
using Resto.Front.Api.DalneNex.Service.Storages;
using Schema = System.ComponentModel.DataAnnotations.Schema;
using Key = System.ComponentModel.DataAnnotations.KeyAttribute;

namespace Resto.Front.Api.DalneNex.Models.Vat;

/// <summary>
/// Налоговая ставка
/// </summary>
internal class VatItem : IEquatable<VatItem>
{
    /// <summary>
    /// Used by Newtonsoft for JSON input. Key, VatRateEntityId and VatRateEntity are not set here.
    /// </summary>
    [JsonConstructor]
    private VatItem(int id, int cashRegisterId, string code, string description, int ratePercent, bool taxFree, string specialGoodsGroup, bool isActive, DateTime updatedAt)
    {
        Id = id;
        CashRegisterId = cashRegisterId;
        Code = code;
        Description = description;
        RatePercent = ratePercent;
        TaxFree = taxFree;
        SpecialGoodsGroup = specialGoodsGroup;
        IsActive = isActive;
        UpdatedAt = updatedAt;
    }

    /// <summary>
    /// Allows creation without arguments, leaving every property at its default, for subclasses and
    /// for code that needs a parameterless constructor.
    /// </summary>
    protected VatItem()
    {
    }

    /// <summary>
    /// Первичный ключ
    /// </summary>
    [Key]
    [JsonIgnore]
    public int Key { get; set; }

    /// <summary>
    /// Идентификатор
    /// </summary>
    [JsonProperty("id")]
    public int Id { get; set; }

    /// <summary>
    /// Идентификатор кассы
    /// </summary>
    [JsonProperty("cash_register_id")]
    public int CashRegisterId { get; set; }

    /// <summary>
    /// Код
    /// </summary>
    [JsonProperty("code")]
    public string Code { get; set; }

    /// <summary>
    /// Описание
    /// </summary>
    [JsonProperty("description")]
    public string Description { get; set; }

    /// <summary>
    /// Процент налоговой ставки
    /// </summary>
    [JsonProperty("rate_percent")]
    public int RatePercent { get; set; }

    /// <summary>
    /// Налоговая ставка беспошлинная
    /// </summary>
    [JsonProperty("tax_free")]
    public bool TaxFree { get; set; }

    /// <summary>
    /// Группа специальных товаров
    /// </summary>
    [JsonProperty("special_goods_group")]
    public string SpecialGoodsGroup { get; set; }

    /// <summary>
    /// Признак, указывающий, используется ли текущая налоговая ставка
    /// </summary>
    [JsonProperty("is_active")]
    public bool IsActive { get; set; }

    /// <summary>
    /// Дата последнего обновления
    /// </summary>
    [JsonProperty("updated_at")]
    public DateTime UpdatedAt { get; set; }
    
    /// <summary>
    /// Идентификатор налоговой ставки
    /// </summary>
    public int VatRateEntityId { get; set; }
    
    /// <summary>
    /// Налоговая ставка
    /// </summary>
    [Schema.ForeignKey(nameof(VatRateEntityId))]
    public virtual VatRateEntity VatRateEntity { get; set; }

    public bool Equals(VatItem other)
    {
        if (other is null)
        {
            return false;
        }

        // Code is compared ordinally and with null allowed, so two null codes match.
        return Id == other.Id &&
               CashRegisterId == other.CashRegisterId &&
               Code == other.Code &&
               RatePercent == other.RatePercent;
    }

    /// <summary>
    /// Hashes the same four fields as Equals, so equal items always land in the same hash bucket.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = new HashCode();

        hashCode.Add(Id);
        hashCode.Add(CashRegisterId);
        hashCode.Add(Code);
        hashCode.Add(RatePercent);

        return hashCode.ToHashCode();
    }

    /// <summary>
    /// Requires the exact same runtime type, so a subclass instance never equals a plain VatItem
    /// through this overload, even though Equals(VatItem) does not check the type.
    /// </summary>
    public override bool Equals(object obj)
    {
        return (obj is not null &&
                obj.GetType() == GetType() &&
                obj is VatItem other) &&
               Equals(other);
    }

    /// <summary>
    /// Two nulls are equal through ReferenceEquals. A null first operand with a non-null second
    /// gives false, without calling Equals.
    /// </summary>
    public static bool operator ==(VatItem first, VatItem second)
    {
        return ReferenceEquals(first, second) ||
               (first is not null && first.Equals(second));
    }

    public static bool operator !=(VatItem first, VatItem second)
    {
        return !(first == second);
    }
}
