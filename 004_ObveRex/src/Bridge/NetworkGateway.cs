using System.Collections.Generic;
using ObveRex.DAOs;

namespace Bridge
{
    /// <summary>
    /// The operators of the access-control server, as the front end's login reads them.
    /// </summary>
    internal class NetworkGateway : B.OperatorGateway, IOperatorSource
    {
        public NetworkGateway(B.ControllerProxy proxy) : base(proxy)
        {
        }

        public List<Operator> GetOperators()
        {
            List<Operator> operators = new List<Operator>();
            foreach (int id in OperatorIds())
            {
                operators.Add(new Operator { OperatorId = id, OperatorName = OperatorName(id), OperatorRoleId = GetOperatorCode(id) });
            }
            return operators;
        }
    }
}
