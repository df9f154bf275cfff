/*
 * Holds a reference-typed value for binding: HasValue is true while it is not null, and setting
 * raises "Value" only when the new value is not Equal to the old one.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class SimpleClassProperty<T> : Property where T : class
    {
        private T m_value;

        public SimpleClassProperty(string name) : base(name)
        {
        }

        public override bool HasValue
        {
            get { return m_value != null; }
        }

        public T Value
        {
            get { return m_value; }
            set
            {
                if (Equals(m_value, value))
                    return;
                m_value = value;
                Raise("Value");
            }
        }
    }
}
