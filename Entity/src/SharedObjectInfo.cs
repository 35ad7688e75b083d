/*
 * Five public string fields, not properties, each null until assigned directly.
 */
using System;

namespace Entity
{
    public class SharedObjectInfo
    {
        public string Name;
        public string Path;
        public string Description;
        public string ReturnValue;
        public string Type;
    }
}
