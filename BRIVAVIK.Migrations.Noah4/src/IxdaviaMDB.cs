/*
 * Exposes a Noah4 database through INoah4Export by forwarding each export call to one
 * BrivavikAccessDb created in the constructor. Most calls pass null as a final extra argument,
 * while the patient list is fetched through a command object. Dispose releases that database.
 */
using System;
using NoahDataInterfaces;
using NoahDataObjects;
using BRIVAVIK.Common.ManagedDB;
using BRIVAVIK.Migrations.Commons;
using BRIVAVIK.MDB.DbLayer;

namespace BRIVAVIK.Migrations.Noah4
{
    public class IxdaviaMDB : INoah4Export, IDisposable
    {

		private INoah4Database _db;
		private INoah4Database GetDefaultNoah4DBInterface()
		{
			var instance = new BrivavikAccessDb();
			if (instance == null)
			{
				throw new Exception("INoah4Database interface not found on assembly");
			}
			return instance;
		}

		/// <summary>
		/// Reports a single connection, matching the one shared database instance.
		/// </summary>
		public int GetMaxConcurrentConnections()
		{
			return 1;
		}

        public IxdaviaMDB()
		{		
            _db = GetDefaultNoah4DBInterface();
		}

        /// <summary>
        /// Configuration is not supported; any call throws, with or without cfg.
        /// </summary>
        public void Initialize(IExportCfg cfg = null)
        {
            throw new NotSupportedException();
        }

	   int[] INoah4Export.GetActionReferences(int actionID)
		{
			return this._db.GetActionReferences(actionID, null);
		}
		
		public int[] GetAllPatientIDs()
		{
			// The wrapper's NotificationData is cast to int[], so any other payload type makes the
			// cast throw.
			object obj = new IxdaviaCommand { CommandType = IxdaviaCommandType.GetPatientListCmd };

			// obj is passed by reference
			return (int[])this._db.HandleNoahDataObjectWrapper(ref obj).NotificationData;
		}

		NoahDataObjects.Action[] INoah4Export.GetActions(int sessionID)
		{
			return this._db.GetActions(sessionID, null);
		}

		PatientSetup[] INoah4Export.GetPatientSetupForCompanyModules(int moduleID)
		{
			return this._db.GetPatientSetupForCompanyModules(moduleID, null);
		}

		Patient INoah4Export.GetPatient(int Client_ID)
		{
			return this._db.GetPatient(Client_ID, null);
		}

		Session[] INoah4Export.GetSessions(int Client_ID)
		{
			return this._db.GetSessions(Client_ID, null);
		}

        void INoah4Export.GetActionData(int actionID, out byte[] publicData, out byte[] privateData)
        {
            this._db.GetActionData(actionID, out publicData, out privateData, null);
		}

		/// <summary>
		/// The cast throws if the database object does not implement IDisposable.
		/// </summary>
		void IDisposable.Dispose()
		{
			((IDisposable)_db).Dispose();
		}
	}
}
