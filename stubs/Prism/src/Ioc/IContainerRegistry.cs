// Stand-in for Prism (Prism.Core): registering in the container.
using System;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to, string name);

        /// <summary>The type registered for <paramref name="from"/> under this name, or null.</summary>
        Type GetRegistrationType(Type from, string name);
    }
}
