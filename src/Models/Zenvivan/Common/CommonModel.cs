/*
 * Declares CommonModel, a class with no members, so its instances carry no data.
 */
namespace SollaRia.Models.Zenvivan.Common
{
    public class CommonModel
    {
    }
}
