/*
 * Optional logo and text for a company, carried in InitializationData as companyInfo.
 */
#nullable enable
namespace ObveRex.DAOs
{
    class ComanyInfo
    {
        public string? logo { get; set; }
        public string? text { get; set; }
    }
}
