/*
 * Console entry point that hands the raw command-line arguments unchanged to ProgramImpl.Start.
 */
using SurveyTools.JobConverter.ConverterProcess;

namespace ConverterProcessNet47
{
    class Program
    {
        static void Main(string[] args)
        {
            ProgramImpl.Start(args);
        }
    }
}
