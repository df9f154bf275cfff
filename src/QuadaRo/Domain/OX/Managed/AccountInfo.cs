/*
 * Groups the name, alias and broker id of one account as named string properties that are created
 * in the constructor and never replaced.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class AccountInfo
    {
        public AccountInfo()
        {
            Name = new SimpleClassProperty<string>("Name");
            Alias = new SimpleClassProperty<string>("Alias");
            BrokerID = new SimpleClassProperty<string>("BrokerID");
        }

        public SimpleClassProperty<string> Name { get; private set; }
        public SimpleClassProperty<string> Alias { get; private set; }
        public SimpleClassProperty<string> BrokerID { get; private set; }
    }
}
