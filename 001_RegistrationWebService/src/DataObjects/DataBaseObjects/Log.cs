using System;

namespace DataObjects.DataBaseObjects
{
    public enum MessageType { Exception, Info }
}
