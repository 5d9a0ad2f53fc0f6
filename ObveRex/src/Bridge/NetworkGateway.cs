using System;
using System.Collections.Generic;
using System.Data;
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
            foreach (DataRow row in OperatorRows().Tables[0].Rows)
            {
                operators.Add(new Operator { OperatorId = Convert.ToInt32(row[0]), OperatorName = Convert.ToString(row[1]), OperatorRoleId = Convert.ToInt32(row[2]) });
            }
            return operators;
        }
    }
}
