/*
 * Holds the state that a caller fills in before asking a dnsc painter to draw a cell. That state
 * is the graphics, bounds, check state, enabled flag, hover flag and selected flag, and the Yoxp
 * overrides read it back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ind8{
internal class CellPaintArgs: gnsy{
public CellPaintArgs(infs lv):base(lv){
}

private CheckState checkState;

/// <summary>
/// enabled starts true, while the other flags start false, checkState starts as Unchecked and
/// bounds start empty until they are set.
/// </summary>
private Boolean enabled=true;

private Rectangle bounds;
private Graphics graphics;
private Boolean mouseOver;
private Boolean selected;
public CheckState GetCheckState(){
return (checkState);
}
public void SetCheckState(CheckState b){
checkState=b;
}
public Rectangle GetBounds(){
return (bounds);
}
public void SetBounds(Rectangle b){
bounds=b;
}
public Boolean IsEnabled(){
return (enabled);
}
public void SetEnabled(Boolean b){
enabled=b;
}
public Graphics GetGraphics(){
return (graphics);
}
public void SetGraphics(Graphics b){
graphics=b;
}
public Boolean IsMouseOver(){
return (mouseOver);
}
public void SetMouseOver(Boolean b){
mouseOver=b;
}
public Boolean IsSelected(){
return (selected);
}
public void SetSelected(Boolean b){
selected=b;
}
}
}
