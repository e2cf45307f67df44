/// <summary>
/// Has no members of its own beyond what Singleton&lt;TestRunManager&gt; provides.
/// </summary>
public class TestRunManager : Singleton<TestRunManager>
{
}
