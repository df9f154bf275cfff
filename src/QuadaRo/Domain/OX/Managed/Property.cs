namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// A named value the bar binds to, with its display text and enabled state.
    /// </summary>
    public abstract class Property : Notifier
    {
        private bool m_enable = true;
        private string m_stringValue;

        protected Property(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public abstract bool HasValue { get; }

        public bool Enable
        {
            get { return m_enable; }
            set { m_enable = value; Raise("Enable"); }
        }

        public string StringValue
        {
            get { return m_stringValue; }
            set { m_stringValue = value; Raise("StringValue"); }
        }
    }
}
