/*
 * Declares a builder that checks whether a type matches and builds a template for it, either
 * directly or from a member list. It also writes templates to a directory and loads them by type.
 */
using System;

namespace gs.data.msgpack
{
    public interface TemplateBuilder
    {
        /// <summary>
        /// requireAttribute is passed to the match check.
        /// </summary>
        bool matchType(Type targetType, bool requireAttribute);

        Template buildTemplate(Type targetType);

        Template buildTemplate(Type targetClass, MemberList mlist);

        void writeTemplate(Type targetType, string directoryName);

        Template loadTemplate(Type targetType);
    }
}
