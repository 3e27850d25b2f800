/*
 * Keeps a list of all rows and a separate list of group rows in the same relative order, both
 * exposed read-only. It also holds index, count and updating fields that callers set without
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ind8{
internal class RowCollection{
public RowCollection(){

this.items=new List<vnE4>();
// The read-only wrappers are views over the lists, so later Add and Insert calls show through
// them.
this.readOnlyItems=new ReadOnlyCollection<vnE4>(this.items);
this.groups=new List<vnE4>();
this.readOnlyGroups=new ReadOnlyCollection<vnE4>(this.groups);
}

private readonly List<vnE4> items;

private readonly ReadOnlyCollection<vnE4> readOnlyItems;
private readonly List<vnE4> groups;

private readonly ReadOnlyCollection<vnE4> readOnlyGroups;
private Int32 topIndex;

private Int32 selectedIndex;
private Int32 hotIndex;
private Int32 visibleCount;
private Boolean updating;
public Int32 GetTopIndex(){
return (this.topIndex);
}
public void SetTopIndex(Int32 b){
this.topIndex=b;
}
public Int32 GetSelectedIndex(){
return (this.selectedIndex);
}
public void SetSelectedIndex(Int32 b){
this.selectedIndex=b;
}
public Int32 GetHotIndex(){
return (this.hotIndex);
}
public void SetHotIndex(Int32 b){
this.hotIndex=b;
}
public Int32 GetVisibleCount(){
return (this.visibleCount);
}
public void SetVisibleCount(Int32 b){
this.visibleCount=b;
}
public Boolean IsUpdating(){
return (this.updating);
}
public void SetUpdating(Boolean b){
this.updating=b;
}
public ReadOnlyCollection<vnE4> GetItems(){
return (this.readOnlyItems);
}
public ReadOnlyCollection<vnE4> GetGroups(){
return (this.readOnlyGroups);
}
public void Add(vnE4 a){
this.items.Add(a);
if(a.Wnfx()==hnEs.Group) this.groups.Add(a);
}
public void Insert(Int32 b,vnE4 c){
this.items.Insert(b,c);
if(c.Wnfx()==hnEs.Group){
// After inserting at b, finds the next group row that follows; the new group goes just before it
// in groups, or at the end if none follows. For example, with items G1, a, G2, inserting group X
// at 1 finds G2 at index 3, and groups becomes G1, X, G2.
int i=(items.FindIndex(b+1,match=>match.Wnfx()==hnEs.Group));
if(i<0){
groups.Add(c);
return;
}
var itemN=items[i];
i=groups.FindIndex(match=>match==itemN);
groups.Insert(i,c);
}
}
public vnE4 FindByName(String a){
// Returns the first row whose Name matches exactly, or null if none does.
foreach(vnE4 itemG in this.items) if(itemG.Name==a) return (itemG);
return (null);
}
}

}
