/*
 * Contract for checking a value against a limit by number and listing indexes that have warnings.
 */
using System.Collections.Generic;

namespace CaltaVex
{
    public interface IWarningLevelInterface
    {
        bool IsAboveLimit(int chNr, double val);
        List<int> GetListOfIndexesWithWarnings();
    }
}
