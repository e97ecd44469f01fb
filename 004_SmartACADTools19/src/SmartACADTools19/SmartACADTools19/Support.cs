/*
 * Static helpers that return AutoCAD's current working database and start a new transaction on
 * that database's transaction manager.
 */
using Autodesk.AutoCAD.DatabaseServices;

namespace VellaVo.ACADTools
	{
	public class AutoCADApplicationManager
		{
		public static Database WorkingDatabase
			{
			get { return HostApplicationServices.WorkingDatabase; }
			}

		public static Transaction StartTransaction()
			{
			Database db		= HostApplicationServices.WorkingDatabase;
			return db.TransactionManager.StartTransaction();
			}
		}
	}	// namespace
