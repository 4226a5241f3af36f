/*
 * Declares a contract for querying MCU data as bytes and processing it.
 */
namespace TorreVik.Controller
{
    public interface IMCUData
    {
        byte[] QueryDataFromMCU();

        void ProccessDataFromMCU();
    }
}
