/// <summary>
/// Dealer animator state names, kept as shared static strings.
/// </summary>
public class DealerStateNames
{
    public static string StartPoseIdle = "StartPoseIdle";
    public static string InsuranceStartIdle02 = "InsuranceStartIdle02";
}
