/*
 * Treats two message items as equal when their LetterId values match, with the hash taken from
 * LetterId too.
 */
using System.Collections.Generic;

namespace Evbelio.Mobile
{
    public class CompareMsgItem : IEqualityComparer<EvbelioMsgItem>
    {

        public bool Equals(EvbelioMsgItem x, EvbelioMsgItem y)
        {
            return x.LetterId == y.LetterId;
        }

        public int GetHashCode(EvbelioMsgItem obj)
        {
            return obj.LetterId.GetHashCode();
        }
    }
}
