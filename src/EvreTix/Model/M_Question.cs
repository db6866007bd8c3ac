/*
 * Question row; SqlHelper fills each property from the column of the same name.
 */
namespace EvreTix.Model
{
    public class M_Question
    {
        public int QuestionID { get; set; }
        public string QuestionTitle { get; set; } = "";
        public string QuestionContent { get; set; } = "";
    }
}
