/*
 * Card query request that adds nothing to BaseRequest's card fields.
 */
namespace GardeLor.Data
{
    public class P_CzkQuery:BaseRequest
    {
    }
}
