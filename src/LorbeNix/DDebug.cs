using System;

namespace LorbeNix
{
    /// <summary>
    /// Debug helpers that turn runtime state into text for the inspector.
    /// </summary>
    public static class DDebug
    {
        /// <summary>
        /// One line per subscribed handler, "Type.Method", each ending in a new line so that lists
        /// of several events can be appended one after another.
        /// </summary>
        public static string DelegatesList(Delegate[] list)
        {
            string text = string.Empty;

            for (int i = 0; list != null && i < list.Length; i++)
            {
                text += list[i].Method.DeclaringType.Name + "." + list[i].Method.Name + "\n";
            }

            return text;
        }
    }
}
