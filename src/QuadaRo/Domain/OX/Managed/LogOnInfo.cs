/*
 * Holds the user name and customer id as named string properties. MixModeModel.GetLogonInfo has
 * the customer engine fill them.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class LogOnInfo
    {
        public LogOnInfo()
        {
            UserName = new SimpleClassProperty<string>("UserName");
            CustomerID = new SimpleClassProperty<string>("CustomerID");
        }

        public SimpleClassProperty<string> UserName { get; private set; }
        public SimpleClassProperty<string> CustomerID { get; private set; }
    }
}
