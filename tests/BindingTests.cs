using System;
using System.Collections.Generic;
using AstroLords.Domain;
using Xunit;

namespace AstroLords.Tests
{
    public class BindingTests
    {
        [Fact]
        public void ModelMadeByInitComesFromTheBindingAssemblyAndReportsItsSetProperties()
        {
            var changes = new List<KeyValuePair<object, string>>();
            Action<object, string> listener = (model, name) => { lock (changes) changes.Add(new KeyValuePair<object, string>(model, name)); };
            Binding.onBindingModelChanged += listener;
            try
            {
                ScienceModel science = Binding.init<ScienceModel>();
                ScienceStorageInfo store = Binding.init<ScienceStorageInfo>();
                Assert.Equal("BindingDynamicAssembly.BindingScienceModel", science.GetType().FullName);
                Assert.Equal("BindingDynamicAssembly", store.GetType().Assembly.GetName().Name);

                science.scienceStore = store;
                Assert.Contains(new KeyValuePair<object, string>(science, "scienceStore"), changes);

                // The store was linked to the model under "scienceStore", so its own change reaches the model.
                store.studiedScience = null;
                Assert.Contains(new KeyValuePair<object, string>(science, "scienceStore.studiedScience"), changes);
            }
            finally
            {
                Binding.onBindingModelChanged -= listener;
            }
        }
    }
}
