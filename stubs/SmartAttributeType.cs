// Stands in for the SMART attribute id enum of the vendor's BlueScreen entity library; the values are the standard ATA SMART attribute ids. Keeps no data ($STUBS_DATA unused).
namespace Evritra.TVT.BlueScreen.Entity
{
    /// <summary>Id byte of a 12-byte ATA SMART attribute record (hence byte-sized).</summary>
    public enum SmartAttributeType : byte
    {
        StartStopCount = 0x04,
        ReallocatedSectorsCount = 0x05,
        PowerOnHoursPOH = 0x09,
        PowerCycleCount = 0x0C,
        AirflowTemperatureWDC = 0xBE,
        LoadCycleCount = 0xC1,
        ReallocationEventCount = 0xC4,
        UncorrectableSectorCount = 0xC6,
        UltraDMACRCErrorCount = 0xC7,
        FreeFallProtection = 0xFE
    }
}
