using Norvonor.LPEngine.Actions;

namespace Norvonor.LPEngine.MVC
{
    /// <summary>
    /// Action for Starting up a context from another context or object.
    /// </summary>
    public class EnterContextAction : BaseAction
    {
        [UnityEngine.SerializeField]
        private BaseViewContext _context;

        public override void DoAction()
        {
            if (_context != null)
            {
                // Enters without a completion callback.
                _context.EnterContext(null);
            }
        }
    }
}
