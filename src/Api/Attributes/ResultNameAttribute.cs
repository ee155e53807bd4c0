/*
 * Attaches one or more display names to an action method. The attribute only stores each given
 * name so that reflection-based readers can find it.
 */
using System;

namespace zenraLix.Api.Attributes
{
    /// <summary>
    /// Decorates the action with the linked name
    /// </summary>
    /// <example>
    /// [ResultName("Create Event")]
    /// HttpResponseMessage Post();
    /// </example>
    [AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = true)]
    public sealed class ResultNameAttribute : Attribute
    {
        public string Name { get; }

        public ResultNameAttribute(string name)
        {
            Name = name;
        }
    }
}
