/*
 * Validates host strings, with or without a port. TryParseHostAndPort tries a bracketed host with
 * port, then a host with port, then the whole string as a bare host. Each extracted host must
 * parse as an IP address or match the DNS pattern, and a port must fall within 1 to 65535.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	public static class HostnameUtilities
	{
		/// <summary>
		/// Matches a bracketed host and port, so "[::1]:8080" yields host "::1" and port 8080.
		/// </summary>
		private static readonly Regex ipv6StyleHostAndPortPattern = new Regex(
			@"^\[([^\]]+)\]\:(\d+)$",
			RegexOptions.Singleline);

		/// <summary>
		/// Colons are excluded from the host, so a bare IPv6 address such as "::1" fails here and
		/// is checked whole below.
		/// </summary>
		private static readonly Regex ipv4OrDnsStyleHostAndPortPattern = new Regex(
			@"^([a-zA-Z0-9\-\.]+)\:(\d+)$",
			RegexOptions.Singleline);

		private static readonly Regex dnsHostPattern = new Regex(
			@"^[a-zA-Z0-9][a-zA-Z0-9\-\.]+$",
			RegexOptions.Singleline);

		public static bool TryParseHostAndPort(string hostAndPort, out string host, out int? port)
		{
			// On failure, host can still hold the extracted text, so callers should rely only on
			// the return value.
			host = null;
			port = null;
			if (string.IsNullOrEmpty(hostAndPort))
			{
				return false;
			}

			// ipv6 style address with trailing port
			var match = ipv6StyleHostAndPortPattern.Match(hostAndPort);
			if (match.Success)
			{
				host = match.Groups[1].Value;
				if (!IsValidIpAddress(host) && !IsValidDnsHost(host))
				{
					return false;
				}
				return TryParsePort(match.Groups[2].Value, out port);
			}

			// ipv4 or dns style address with trailing port
			match = ipv4OrDnsStyleHostAndPortPattern.Match(hostAndPort);
			if (match.Success)
			{
				host = match.Groups[1].Value;
				if (!IsValidIpAddress(host) && !IsValidDnsHost(host))
				{
					return false;
				}
				return TryParsePort(match.Groups[2].Value, out port);
			}

			// valid ip address or dns name
			host = hostAndPort;
			if (!IsValidIpAddress(host) && !IsValidDnsHost(host))
			{
				return false;
			}
			return true;
		}

		private static bool IsValidDnsHost(string host)
		{
			return !string.IsNullOrEmpty(host) && dnsHostPattern.IsMatch(host);
		}

		private static bool IsValidIpAddress(string host)
		{
			IPAddress result;
			return IPAddress.TryParse(host, out result);
		}

		private static bool TryParsePort(string portString, out int? port)
		{
			int portNumber;
			if (portString != null && int.TryParse(portString, out portNumber))
			{
				if (portNumber > 0 && portNumber <= 65535)
				{
					port = portNumber;
					return true;
				}
			}

			port = null;
			return false;
		}

		public static bool IsValidHostName(string hostName)
		{
			return (Uri.CheckHostName(hostName) != UriHostNameType.Unknown);
		}
	}
}
