/*
 * Supplies the product details that AboutViewModel reads once when it is constructed.
 */
namespace NGA.ThickClient.AboutPlugin;

public interface IProductInfoService
{
    IProductInfo GetProductInfo();
}
