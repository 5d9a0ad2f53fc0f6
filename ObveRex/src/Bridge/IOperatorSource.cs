/*
 * Declares a contract for listing operators and resolving operator ids and codes.
 */
using ObveRex.DAOs;
using System.Collections.Generic;

namespace Bridge
{
    interface IOperatorSource
    {
         List<Operator> GetOperators();

        int FindOperatorId(string id, string pw);

        int GetOperatorCode(int userLevel);
    }
    
}
