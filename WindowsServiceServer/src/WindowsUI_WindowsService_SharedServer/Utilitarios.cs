/*
 * Reports whether any active TCP listener on this machine uses the given port, on any local
 * address. UDP ports are not checked.
 */
namespace WindowsUI_WindowsService_SharedServer
{
	public class Utilitarios
	{
		public static bool PortInUse(int port)
		{
			bool inUse = false;

			System.Net.NetworkInformation.IPGlobalProperties ipGlobalProperties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();
			System.Net.IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

			foreach (System.Net.IPEndPoint endPoint in ipEndPoints)
			{
				if (endPoint.Port == port)
				{
					inUse = true;
					break;
				}
			}

			return inUse;
		}
	}
}
