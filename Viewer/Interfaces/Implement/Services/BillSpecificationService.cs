/*
 * Returns every BillSpecification from Repository unchanged, so Repository must be assigned before
 * GetAll is called.
 */
using System.Collections.Generic;
using ZalviMex.Mars.Models.ReportDefinitions;
using ZalviMex.Viewer.Interfaces.Repositories;
using ZalviMex.Viewer.Interfaces.Services;

namespace ZalviMex.Viewer.Interfaces.Implement.Services
{
    public class BillSpecificationService : IBillSpecificationService
    {
        public IBillSpecificationRepository Repository { get; set; }

        public IEnumerable<BillSpecification> GetAll()
        {
            return Repository.GetAll();
        }
    }
}
