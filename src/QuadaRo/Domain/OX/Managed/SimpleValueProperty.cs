/*
 * Stores the struct value as T? so an unset property differs from one holding default(T): HasValue
 * tracks that, and the first set raises "Value" even for default(T), because the equality test is
 * skipped while nothing is stored.
 */
namespace QuadaRo.Domain.OX.Managed
{
    public class SimpleValueProperty<T> : Property where T : struct
    {
        private T? m_value;

        public SimpleValueProperty(string name) : base(name)
        {
        }

        public override bool HasValue
        {
            get { return m_value.HasValue; }
        }

        /// <summary>
        /// Reads default(T) while unset; PropertyChanged is raised only when the value changes.
        /// </summary>
        public T Value
        {
            get { return m_value.GetValueOrDefault(); }
            set
            {
                if (m_value.HasValue && m_value.Value.Equals(value))
                    return;
                m_value = value;
                Raise("Value");
            }
        }

        /// <summary>
        /// Converting a null property throws NullReferenceException, because Value is read on it.
        /// </summary>
        public static implicit operator T(SimpleValueProperty<T> property)
        {
            return property.Value;
        }
    }
}
