/*
 * Survey row. IsNull starts true, and SqlHelper sets it false once a row fills it.
 */
namespace EvreTix.Model
{
    public class M_Survey
    {
        public string SurveyName { get; set; } = "";
        public string Description { get; set; } = "";
        public bool IsNull { get; set; } = true;
    }
}
