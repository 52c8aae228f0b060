/*
 * Two flags, one for Facebook and one for Google, in the social configuration.
 */
namespace Common.DataModels
{
    public class SocialConfigurationItem
    {
        public bool Facebook { get; set; }
        public bool Google { get; set; }
    }
}
