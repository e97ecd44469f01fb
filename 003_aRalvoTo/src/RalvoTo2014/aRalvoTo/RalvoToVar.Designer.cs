namespace VellaVo.ACADTools
{
	public delegate void DwgVarEventHandler(object sender, DwgVarEventArgs e);
	public delegate void SMObjectEventHandler(object sender);
}
