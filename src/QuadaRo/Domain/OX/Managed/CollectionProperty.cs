using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuadaRo.Domain.OX.Managed
{
    /// <summary>
    /// A list the bar binds to. Each change raises PropertyChanged("Value"), except inside a batch,
    /// which raises it once when it ends.
    /// </summary>
    public class CollectionProperty<T> : Property
    {
        private readonly List<T> m_items = new List<T>();
        private bool m_batch;

        public CollectionProperty(string name) : base(name)
        {
            Value = m_items.AsReadOnly();
        }

        public ReadOnlyCollection<T> Value { get; private set; }

        public override bool HasValue
        {
            get { return m_items.Count != 0; }
        }

        public void Add(T item)
        {
            m_items.Add(item);
            Changed();
        }

        public void Clear()
        {
            m_items.Clear();
            Changed();
        }

        public void StartBatchUpdate(bool start)
        {
            m_batch = start;
            Changed();
        }

        private void Changed()
        {
            if (!m_batch)
                Raise("Value");
        }
    }
}
