namespace CameraControlManager
{
	internal class Program
	{
		static void Main (string[] args)
		{
			RenviVex.Logger.Instance.SetProjectName ("CameraControlManager");

			new CameraControlManager ().AlwaysConnectedToEncounterConnection ();
		}
	}
}
