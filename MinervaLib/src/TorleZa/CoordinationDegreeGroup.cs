using System.Collections.Generic;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// CoordinationDegreeGroup is a collection of degrees that contain the same shared subjects which should be coordinated among themselves.
    /// </summary>
    public class CoordinationDegreeGroup
    {
        /// <summary>
        /// Basque name.
        /// </summary>
        public string NameEus { get; private set; }
        
        /// <summary>
        /// Spanish name.
        /// </summary>
        public string NameCas { get; private set; }
        
        /// <summary>
        /// Unique identifier.
        /// </summary>
        public string Id {get;private set;}
        
        /// <summary>
        /// Leader of the degrees in this coordination degree group.
        /// </summary>
        public Lecturer DegreeGroupCoordinator { get;set;}
        
        /// <summary>
        /// List of degrees of the DegreeGroup
        /// </summary>
        public List<Degree> Degrees { get; private set; } = new List<Degree>();

        /// <summary>
        /// List of subjects of the degrees
        /// Abelgarritasuna
        /// </summary>
        public List<Subject> Subjects { get; private set; } = new List<Subject>();

        /// <summary>
        /// Dictionary of subject coordinators of the DegreeGroup for every courses
        /// Irakasgaiaren koordinatzaileak
        /// </summary>
        public Dictionary<int, Lecturer> CourseCoordinators { get; } = new Dictionary<int, Lecturer>();
        
        //Development staff and administrators
        /// <summary>
        /// Administrators.
        /// </summary>
        public List<string> Administrators { get; set; } = new List<string>();

        /// <summary>
        /// Constructor to create a DegreeGroup.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="nameEus">Basque name.</param>
        /// <param name="nameCas">Spanish name.</param>
        public CoordinationDegreeGroup(string id, string nameEus, string nameCas)
        {
            Id = id;
            NameEus = nameEus;
            NameCas = nameCas;
        }
    }
}
