/*
 * Base for a mixer slot that owns the plugin view models built for one slot regular. A derived
 * type must override BuildPluginViewModel. BuildPluginViewModels then creates one plugin view
 * model, registers it under the parent path extended by the prefix and regular, and loads it in a
 * scope derived from the parent scope. The finished list is published under a lock. Both getters
 * copy from that list under the same lock and need BuildPluginViewModels to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib.Helpers;
using PRIRORA.LgxViewModel;
using PRIRORA.NetworkTypes;
using PRIRORA.PropertyNotification;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlRoomCore.ViewModels.PluginMixer
{
    public class SlotViewModel : LgxViewModel.LgxViewModel
    {
        private readonly IReadOnlyCollection<AssignerRegularity> m_pluginTypes;
        /// <summary>
        /// Guards publishing and reading of m_pluginViewModels across threads.
        /// </summary>
        private readonly object m_pluginViewModelsLock = new object();
        private List<PluginViewModel> m_pluginViewModels;
        private readonly string m_pathPrefix;
        private readonly VmPath m_parentPath;
        public int SlotRegular { get; }

        public SlotViewModel(
            string pathPrefix,
            VmPath parentPath,
            int slotRegular,
            IReadOnlyCollection<AssignerRegularity> pluginTypes)
        {
            m_pathPrefix = pathPrefix;
            m_parentPath = parentPath;
            SlotRegular = slotRegular;
            m_pluginTypes = pluginTypes;
        }


        public void BuildPluginViewModels(ControlIdBuilder parentScope)
        {
            // The build may run only once per slot.
            PriroraAssert.Assert(m_pluginViewModels == null,
                "m_pluginViewModelsByType is not null, Setup called twice.");

            var pluginViewModels = new List<PluginViewModel>();
            
            var pluginViewModel = BuildPluginViewModel();
            // With prefix "Plugin" and slot regular 2 this gives "Plugin.2", the same suffix used
            // for the VM path.
            var pluginIdName = $"{m_pathPrefix}.{SlotRegular}";
            pluginViewModel.RegisterElements(BuildVmPathForPluginType());
            // Copies the parent scope's name, regularity and index, but replaces its regular with
            // this slot's regular.
            var scope = new ControlIdBuilder(parentScope.Name, parentScope.Regularity, SlotRegular, parentScope.Index);
            pluginViewModel.LoadInScope(scope.AppendName(pluginIdName));
            pluginViewModels.Add(pluginViewModel);
            
            // The list is fully built before it is published, so readers see either null or the
            // complete list.
            lock (m_pluginViewModelsLock)
            {
                m_pluginViewModels = pluginViewModels;
            }
        }
        
        public List<PluginViewModel> GetAllPluginViewModels()
        {
            List<PluginViewModel> pluginViewModels;
            lock (m_pluginViewModelsLock)
            {
                // Before BuildPluginViewModels runs, the field is null and ToList throws; the copy
                // lets callers iterate without holding the lock.
                pluginViewModels = m_pluginViewModels.ToList();
            }

            return pluginViewModels;
        }

        public List<string> GetPluginVmPaths()
        {
            List<string> ret;
            lock (m_pluginViewModelsLock)
            {
                ret = m_pluginViewModels.Select(vm => vm.PathToHere.Path).ToList();
            }

            return ret;
        }

        private VmPath BuildVmPathForPluginType()
        {
            return m_parentPath.Extend($"{m_pathPrefix}.{SlotRegular}");
        }

        protected virtual PluginViewModel BuildPluginViewModel()
        {
            // Fails at run time unless a derived type supplies the plugin view model.
            throw new NotImplementedException("BuildPluginViewModel must be overriden in derived type.");
        }
    }
}
