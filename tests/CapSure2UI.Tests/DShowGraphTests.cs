using System;
using System.Collections.Generic;
using CapSure2.DShowSources;
using DirectShowLib;
using Xunit;

namespace CapSure2UI.Tests
{
    public class DShowGraphTests
    {
        [Fact]
        public void PropertyPageTeardownKeepsOnlySourceAndRendererWithAllPinsDisconnected()
        {
            // DShowPropPage.ShowPropertyAction: stop, disconnect all pins, keep source + renderer.
            var source = new Filter(new Pin());
            var tee = new Filter(new Pin(), new Pin());
            var renderer = new Filter(new Pin());
            var graph = new Graph(source, tee, renderer);

            MyDShowHelper.DisconnectAllPins(graph);
            MyDShowHelper.RemoveAllFiltersButSome(graph, new List<IBaseFilter> { source, renderer });

            Assert.Equal(new IBaseFilter[] { source, renderer }, graph.Filters);
            Assert.All(new[] { source, tee, renderer }, f => Assert.All(f.Pins, p => Assert.False(p.Connected)));
        }

        private class Pin : IPin
        {
            public bool Connected = true;
            public int Disconnect() { Connected = false; return 0; }
            public int ConnectedTo(out IPin ppPin) { ppPin = Connected ? this : null; return 0; }
            public int ConnectionMediaType(AMMediaType pmt) { return 0; }
            public int QueryDirection(out PinDirection pPinDir) { pPinDir = PinDirection.Input; return 0; }
        }

        private class Filter : IBaseFilter
        {
            public readonly List<Pin> Pins;
            public Filter(params Pin[] pins) { Pins = new List<Pin>(pins); }
            public int EnumPins(out IEnumPins ppEnum) { ppEnum = new Enum<IPin>(Pins.ToArray()); return 0; }
        }

        private class Graph : IGraphBuilder
        {
            public readonly List<IBaseFilter> Filters;
            public Graph(params IBaseFilter[] filters) { Filters = new List<IBaseFilter>(filters); }
            public int RemoveFilter(IBaseFilter pFilter) { Filters.Remove(pFilter); return 0; }
            public int EnumFilters(out IEnumFilters ppEnum) { ppEnum = new Enum<IBaseFilter>(Filters.ToArray()); return 0; }
            public int Connect(IPin ppinOut, IPin ppinIn) { return 0; }
        }

        private class Enum<T> : IEnumPins, IEnumFilters
        {
            private readonly object[] _items;
            private int _next;
            public Enum(object[] items) { _items = items; }
            public int Next(int cPins, IPin[] ppPins, IntPtr pcFetched) { return Take(ppPins); }
            public int Next(int cFilters, IBaseFilter[] ppFilter, IntPtr pcFetched) { return Take(ppFilter); }
            private int Take<TItem>(TItem[] into)
            {
                if (_next >= _items.Length) return 1;
                into[0] = (TItem)_items[_next++];
                return 0;
            }
        }
    }
}
