namespace PRIRORA.ControlRoomCore.Plugin.Layering
{
    public class ProToolsDawPluginProxy : MultiMonoDawPluginProxy
    {
        public ProToolsDawPluginProxy(PluginInstantiationData instantiationData, MultiMonoManager multiMonoMgr)
            : base(instantiationData, multiMonoMgr)
        {
            // Pro Tools also saves the GUI position with the session, unlike the VST/AU list.
            AllSessionSavedParameters = new[] { PluginParam.SessionId, PluginParam.GuiPositionInfo, PluginParam.PluginIdent };
        }

        public bool IsPossibleFormatChange
        {
            get;
            set;
        }

        public override bool IsDisplayable()
        {
            // request GUI info from Pro Tools until everything's squared away
            return base.IsDisplayable() && !IsPossibleFormatChange;
        }

        protected override bool GuiPositionSettingAllowed(int value)
        {
            return value > 0; // position valid from 1..n AND is NOT -1 as when Pro Tools has a non-migrated Plugin instance on a migrated track and you request GUI position, it returns -1 for that instance
        }

        /// <summary>
        /// Invalid-data flags are cleared only after the base handling for a successful send has
        /// run.
        /// </summary>
        protected override void OnParameterSentToPlugin(PluginParam param)
        {
            base.OnParameterSentToPlugin(param);
            ResetInvalidDataFlags();
        }
    }
}
