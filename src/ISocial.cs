/// <summary>
/// A social service: sign-in state and achievements.
/// </summary>
public interface ISocial
{
    void LoadSocialServices();
    bool IsAuthenticated();
    void AchievementUnlock(string i_AchievementID, string i_AchievementName);
    void SignOut();
    bool IsPlayServicesAvailable();
}
