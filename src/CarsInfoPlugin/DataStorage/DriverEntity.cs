/*
 * Maps a Drivers row to a driver with first and last name and a soft-delete flag. Two instances
 * count as equal when their Ids match, whatever their names.
 */
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
[Table(Name = "Drivers")]
public class DriverEntity : PluginEntity
{
    /// <summary>
    /// Nullable, so a new driver can be built without a key; AddOrUpdateDriver fills it before
    /// insert. Two drivers that both have a null Id compare equal.
    /// </summary>
    [Column(IsPrimaryKey = true, CanBeNull = false)]
    public System.Guid? Id { get; set; }

    [Column(CanBeNull = false)]
    public string FirstName { get; set; }

    [Column(CanBeNull = false)]
    public string LastName { get; set; }

    [Column(CanBeNull = false)]
    public bool IsDeleted { get; set; }

    public override string ToString()
    {
        return FirstName + " " + LastName;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is DriverEntity objT))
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
