/*
 * Defers calling the factory until Value is first read, then caches that result and returns it on
 * every later read.
 */
using System;

namespace Music.MusicXml.Utils
{
    internal class LazyEx<T>
    {
        private readonly Func<T> m_factory;
        private bool m_created;
        private T m_value;

        public LazyEx(Func<T> factory) => this.m_factory = factory;

        public T Value
        {
            get
            {
                // A flag rather than a null check marks creation, so a factory returning null or
                // default still runs once.
                if (!this.m_created)
                {
                    this.m_value = this.m_factory();
                    this.m_created = true;
                }

                return this.m_value;
            }
        }
    }
}
