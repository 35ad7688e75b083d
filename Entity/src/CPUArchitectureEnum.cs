/*
 * Two architecture values; an unset field defaults to OS_32_Bits (zero).
 */
namespace Entity
{
    public enum CPUArchitectureEnum
    {
        OS_32_Bits,
        OS_64_Bits,
    }
}
