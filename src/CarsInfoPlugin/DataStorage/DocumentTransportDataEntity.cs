/*
 * Maps one DocumentLinks row that ties a document Id to the transport and driver chosen for it;
 * all three Guids are required.
 */
using System;
using System.Data.Linq.Mapping;

namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
[Table(Name = "DocumentLinks")]
class DocumentTransportDataEntity
{
    [Column(IsPrimaryKey = true, CanBeNull = false)]
    public Guid Id { get; set; }

    [Column(CanBeNull = false)]
    public Guid TransportData { get; set; }

    [Column(CanBeNull = false)]
    public Guid DriverData { get; set; }
}
}
