/*
 * Plain field holder for a member as shown by the search window.
 */
namespace Common
{
    public class member
    {
        public string paystate;
        public string ticketinfo;
        public string email;
        public string name;
        public string company;
        public string address;
        public string regcode;
        public bool reportLoss;
    }
}
