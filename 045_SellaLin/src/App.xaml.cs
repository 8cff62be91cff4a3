namespace SellaLin
{
	public partial class App : System.Windows.Application
	{
	}
}
