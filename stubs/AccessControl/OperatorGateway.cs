// Stand-in for the access-control server's client library as the web bridge reaches it: the operators (web users)
// of the access-control server, with their passwords and roles (0 administrator, 10 supervisor, 20 operator).
// The bridge's NetworkGateway derives from it and maps OperatorRows() to its Operator records.
using System;
using System.Data;

namespace B
{
    public class OperatorGateway
    {
        private readonly ControllerProxy proxy;

        public OperatorGateway(ControllerProxy proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>Operators: rows (OperatorID, OperatorName, RoleID).</summary>
        public DataSet OperatorRows()
        {
            return proxy.Query("SELECT OperatorID, OperatorName, RoleID FROM Operators ORDER BY OperatorID");
        }

        /// <summary>The role of the operator with that name and password, -1 when they do not match.</summary>
        public int FindOperatorId(string name, string password)
        {
            object role = proxy.Scalar("SELECT RoleID FROM Operators WHERE OperatorName = @p0 AND Password = @p1", name, password);
            return role == null ? -1 : Convert.ToInt32(role);
        }

        /// <summary>The role of an operator, -1 when there is none.</summary>
        public int GetOperatorCode(int operatorId)
        {
            object role = proxy.Scalar("SELECT RoleID FROM Operators WHERE OperatorID = @p0", operatorId);
            return role == null ? -1 : Convert.ToInt32(role);
        }
    }
}
