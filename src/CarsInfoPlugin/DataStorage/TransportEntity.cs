/*
 * Maps a Transports row to a vehicle with a brand, a registration and a soft-delete flag; equality
 * and hash code depend only on Id.
 */
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
[Table(Name = "Transports")]
public class TransportEntity : PluginEntity
{
    /// <summary>
    /// Nullable, so a new transport can be built without a key; AddOrUpdateTransport assigns one
    /// before insert.
    /// </summary>
    [Column(IsPrimaryKey = true, CanBeNull = false)]
    public System.Guid? Id { get; set; }

    [Column(CanBeNull = false)]
    public string Brand { get; set; }

    [Column(CanBeNull = false)]
    public string RegistrationId { get; set; }

    [Column(CanBeNull = false)]
    public bool IsDeleted { get; set; }

    /// <summary>
    /// Example: RegistrationId "R1" and Brand "B" give "R1 - B".
    /// </summary>
    public override string ToString()
    {
        return $"{RegistrationId} - {Brand}";
    }

    public override bool Equals(object obj)
    {
        if (!(obj is TransportEntity objT))
        {
            return false;
        }

        return Id.Equals(objT.Id);
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }
}
}
