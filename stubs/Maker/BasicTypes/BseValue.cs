// Stand-in for the maker's NanoMineral basic types (BSE value in percent, 8 and 16 bit): not the real product.
namespace Fei.Applications.NanoMineral.BasicTypes.Models.BseCalibration
{
    /// <summary>A BSE grey value, held in percent of full scale.</summary>
    public struct BseValue
    {
        private BseValue(double percent)
        {
            Percent = System.Math.Max(0d, System.Math.Min(100d, percent));
        }

        public double Percent { get; }

        public byte As8Bit => (byte)System.Math.Round(Percent * byte.MaxValue / 100d);

        public static BseValue FromPercent(double percent) => new BseValue(percent);
    }
}
