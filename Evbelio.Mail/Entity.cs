namespace Evbelio.Mail
{
    public class Entity
    {
       public string EntityName { get; set; }

       
       public ContactPoints EntityContactPoints { get; set; }
        
       
       public Address HeadquartersAddress { get; set; }

       public EntityIds HeadquarterIds { get; set; }

        /// <summary>
        /// Usually the CEO
        /// </summary>
       public StandardIndividualProfile IndividualOfAuthority { get; set; }

        /// <summary>
        /// Usually the CFO, Comptroller, H.R. Director
        /// </summary>
       public StandardIndividualProfile IndividualOfAuthoritySecondary { get; set; }
    }
}
