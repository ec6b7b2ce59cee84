/*
 * A lecturer's name and e-mail; CoordinationData keys lecturers by that e-mail.
 */
namespace MinervaLib.TorleZa
{
    public class Lecturer
    {
        public string Name { get; private set; }

        public string Email { get; private set; }

        public Lecturer(string name, string email)
        {
            Name = name;
            Email = email;
        }
    }
}
