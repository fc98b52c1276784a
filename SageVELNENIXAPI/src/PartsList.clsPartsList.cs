/*
 * Holds one part number with a running quantity, the row it was created from, and ordering figures
 * that start at zero; the quantity grows through AddToQuantity while the offset is replaced
 * outright.
 */
namespace Sage.VELNENIX.API
{
    public class Part
    {
        public string Number { get; set; }
        public decimal Quantity { get; set; }
        public decimal MinOrder { get; set; }
        public decimal PackageQuantity { get; set; }
        public decimal QuantityOffset { get; set; }
        public int FirstRow { get; set; }

        public Part(string number, decimal quantity, int row)
        {
            this.Number = number;
            this.Quantity = quantity;
            this.FirstRow = row;
            this.MinOrder = 0;
            this.PackageQuantity = 0;
            this.QuantityOffset = 0;
        }

        /// <summary>
        /// Adds to the current total rather than replacing it, so starting at 5, adding 2 and then
        /// 3 leaves 10.
        /// </summary>
        public void AddToQuantity(decimal amount)
        {
            this.Quantity = this.Quantity + amount;
        }

        internal void SetQuantityOffset(decimal amount)
        {
            this.QuantityOffset = amount;
        }
    }
}
