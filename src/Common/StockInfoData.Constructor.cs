/*
 * Gives the partial StockInfoData class a public parameterless constructor that initializes
 * nothing.
 */
namespace BraroVel.Common
{
    public partial class StockInfoData
    {
        public StockInfoData()
        {
        }
    }
}
