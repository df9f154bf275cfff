/*
 * These tests check that composition yields a working model, that starting the module fills its
 * string fields, and how ModuleLoadExceptionHandlerException formats and serializes its primary
 * and nested exceptions.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using CrtImplementationDetails;
using Xunit;

namespace QuadaRo.Domain.OX.Tests
{
    public class StartTests
    {
        [Fact]
        public void MefComposesAWorkingModel()
        {
            using (Bar bar = new Bar())
            {
                IOXDataModel model = bar.Model;
                QuadaRo.Domain.OX.Managed.Order again;
                model.InitOrder(out again);
                // InitOrder is expected to hand back the same Order instance the fixture holds,
                // not a new one.
                Assert.Same(bar.Order, again);
                // With no symbol set, the buy button is expected to be disabled.
                Assert.False(model.IsBuyButtonEnabled());
            }
        }

        [Fact]
        public void ModuleStartFillsTheStringFieldsFromTheTable()
        {
            // The Bar is created only for the module start it triggers and is never read.
            using (new Bar())
            {
                Assert.Equal("Market", Module1.OrderTypeDescriptionMarket);
                Assert.Equal("Confirm option OCO order", Module1.u_VarOptionConfOCOOrder);
                Assert.Equal("Place order at ask", Module1.pt_VarAsksPlaceOrderAtAsk);
                Assert.Equal("Confirm limit stop order", Module1.VarConfLimitStopOrder);
                Assert.Equal(68, Module1.ResizeGripBarHeight);
            }
        }

        [Fact]
        public void HandlerExceptionPrintsAllPartsAndEmptySections()
        {
            // Passing null as the nested exception should still print its section markers with
            // nothing between them.
            string text = new ModuleLoadExceptionHandlerException("load failed", new InvalidOperationException("primary"), null).ToString();
            Assert.Contains(typeof(ModuleLoadExceptionHandlerException).FullName + ": load failed", text);
            // Sections are joined with "\n", and the primary exception prints as its full type
            // name and message.
            Assert.Contains("--- Start of primary exception ---\nSystem.InvalidOperationException: primary", text);
            Assert.Contains("--- Start of nested exception ---\n\n--- End of nested exception ---", text);
            // With both exceptions null, the primary section is also printed empty.
            Assert.Contains("--- Start of primary exception ---\n\n--- End", new ModuleLoadExceptionHandlerException("m", null, null).ToString());
        }

        [Fact]
        public void NestedExceptionSurvivesSerialization()
        {
            BinaryFormatter formatter = new BinaryFormatter();
            using (MemoryStream stream = new MemoryStream())
            {
                // The nested exception must be written into the serialized data, since it is
                // checked after the round trip alongside InnerException.
                formatter.Serialize(stream, new ModuleLoadExceptionHandlerException("m", new Exception("inner"), new ArgumentException("nested")));
                // The stream is rewound so deserialization reads from the start, not from where
                // serialization stopped.
                stream.Position = 0;
                ModuleLoadExceptionHandlerException copy = (ModuleLoadExceptionHandlerException)formatter.Deserialize(stream);
                Assert.Equal("nested", copy.NestedException.Message);
                Assert.Equal("inner", copy.InnerException.Message);
            }
        }
    }
}
