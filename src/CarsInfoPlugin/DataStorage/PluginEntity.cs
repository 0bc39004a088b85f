namespace Resto.Front.Api.CarsInfoPlugin.DataStorage
{
/**<summary>Class which represents plugin data entity</summary>*/
public class PluginEntity
{
    /**<summary>Public constructor</summary>*/
    public PluginEntity()
    {
    }
}
}
