using Microsoft.UI;

namespace PersonalVpnServer.Models;

/// <summary>A local name the DNS server answers itself (an A record).</summary>
public class DnsZone_Item
{
    public string Name { get; set; }

    public string Ip { get; set; }
}

/// <summary>One query the DNS server answered.</summary>
public class DnsQueryLog_Item
{
    public DateTime Time { get; set; }
    public string Client { get; set; }
    public string Name { get; set; }
    public string Type { get; set; }

    /// <summary>"Local", "Forwarded" or "NXDOMAIN".</summary>
    public string Result { get; set; }

    public string TimeDisplay => Time.ToLocalTime().ToString("HH:mm:ss");
    public string ResultDisplay => Result;
    public Brush ResultBrush => new SolidColorBrush(Result switch { "Local" => Colors.SeaGreen, "Forwarded" => Colors.SteelBlue, _ => Colors.IndianRed });
}
