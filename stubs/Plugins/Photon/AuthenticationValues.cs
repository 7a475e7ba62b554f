// Stand-in for Photon PUN classic: AuthenticationValues (only the user id, which friends and expected users use).
public class AuthenticationValues
{
    public string UserId { get; set; }

    public AuthenticationValues(string userId)
    {
        UserId = userId;
    }
}
