namespace PrisaRel;

/// <summary>Numbered texts of the malfunction alarm (<see cref="MalfunctionNotifier"/>,
/// <see cref="MalfunctionChannelPolicy"/>) and the id format of <see cref="OpenJob"/>.</summary>
/// <remarks>Stand-in: the build's hidden texts are not in the repository and are not decoded; every id gives the same
/// fixed placeholder. The placeholder is "D" because one caller hands it to Guid.ToString as a format.</remarks>
internal static class dje_zF6WVRA2GHLTAYALT5TFVV7HF45W8WV6JDS_ejd
{
    public static string dje_zJK9UT8HK_ejd(int id) => "D";
}
