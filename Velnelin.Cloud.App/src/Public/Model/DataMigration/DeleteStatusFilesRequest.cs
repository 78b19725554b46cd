/*
 * Names migration status files to delete, either by their ids or all at once through a flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Velnelin.Cloud.App.Public.Model.DataMigration
{
    public class DeleteStatusFilesRequest
    {
        public List<Guid> FileIds;
        public bool DeleteAll;
    }
}
