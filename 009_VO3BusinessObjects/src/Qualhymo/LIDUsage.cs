/*
 * A Qualhymo LID usage type that adds nothing to LIDUsageBase.
 */
using VO3.BusinessObjects.LID;

namespace VO3.BusinessObjects.Qualhymo
{
    public class LIDUsage : LIDUsageBase
    {

    }
}
